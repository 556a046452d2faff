/*
 * Runs the startup sequence as a state machine that is checked every frame on
 * GlobalVars.Instance.IsLoading. Update reads the current state and starts the matching step on
 * ServerController, the store singleton or GoogleIAPController, and either those steps or Update
 * itself move the state on. When all data and purchase setup are done, CheckVersion picks one of
 * three outcomes: the maintenance report, the update menu, or a timed load of the next scene.
 * Error states open the error menu instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadScreenController : MonoBehaviour
{
    public float duration;

    public GameObject VersionMenu;
    public Button VersionButton;
    public GameObject ErrorMenu;
    public Button ErrorButton;
    public string nextScene;
    public ServerController serverController;
    public GameObject LoadingLandscape;
    public GameObject LoadingPortrait;



    void Start()
    {
        LoadingLandscape.SetActive(true);
    }


    /// <summary>
    /// Waits delay seconds, then loads nextScene in Single mode, which unloads the loading scene.
    /// </summary>
    IEnumerator GoHome(float delay)
    {
        yield return new WaitForSeconds(delay);  //wait for x seconds

        SceneManager.LoadScene(nextScene, LoadSceneMode.Single);
    }



    // Update is called once per frame
    void Update()
    {

        // Error states are checked first, so a server error or timeout takes precedence over every
        // other step. GotoErrorCheck then switches the state to NetworkError, so this branch fires
        // once rather than every frame.
        if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.ServerError || GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingTimeOut)
        {
            GotoErrorCheck();
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.ServerAllDataFinished)
        {
            CheckVersion();
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.AppStart)
        {
            serverController.GetAdminData();
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingAdminFinished)
        {
            // Waits frame by frame until LoadImageData has counted one finished download per
            // banner to show. Failed downloads count too.
            if (GlobalVars.Instance.bannersLoaded == GlobalVars.Instance.BannersToShow)
            {
                GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingPromoFinished;
            }


        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingPromoFinished)
        {
            serverController.GetGameData();
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingDataFinished)
        {
            GlobalVars.Instance.SetData();
            // The state is changed here so that later frames poll the IAPInit branch instead of
            // repeating SetData and Initialize.
            GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.IAPInit;
            BraneDexIAPStore.Instance.Initialize();
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.IAPInit)
        {
            if (BraneDexIAPStore.Instance.IsInitialized() == true)
            {
                GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.IAPInitFinished;
            }
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.GetIAPUserFinished)
        {
            // This call repeats every frame while the state stays GetIAPUserFinished. Loading
            // continues only once the state is moved on elsewhere. The same holds for the next
            // branch.
            GoogleIAPController.GetPreviousPurchases();
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.GetIAPGetPreviousFinished)
        {
            GoogleIAPController.GetPurchasePrices();
        }
        else if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.IAPInitFinished)
        {
            GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.ServerAllDataFinished;
        }

    }

    void CheckVersion()
    {
        // The state leaves ServerAllDataFinished before anything else, so Update does not call
        // CheckVersion again on the next frame.
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.StartMenus;

        if (GlobalVars.Instance.ServerMaintenance == "on")
        {
            GotoMaintenance();
        }
        else if (GlobalVars.Instance.versionNumber > GlobalVars.Instance.DEFAULTVERSIONUMBER)
        {
            // A server version number above the built-in DEFAULTVERSIONUMBER sends the player to
            // the update menu instead of the next scene.
            GotoVersionCheck();
        }
        else
        {
            GotoMainMenu();
        }

    }    

    public void GotoVersionCheck()
    {
        VersionMenu.SetActive(true);

        // When FIRETV is set, the button is selected so that it has input focus as soon as the
        // menu opens.
        if (GlobalVars.Instance.FIRETV == true)
        {
            VersionButton.Select();
        }

        GoogleAnalyticsController.reportVersionScreen();
    }

    public void GotoErrorCheck()
    {
        ErrorMenu.SetActive(true);
        if (GlobalVars.Instance.FIRETV == true)
        {
            ErrorButton.Select();
        }

        // NetworkError matches no branch in Update, so the loading sequence stops here and the
        // menu stays up.
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.NetworkError;
    }

    public void OnClickErrorButton()
    {
        Application.Quit();
    }

    public void GotoVersionStore()
    {
        // Opens the store address held in GlobalVars.gameURL, then reports the button press.
        Application.OpenURL(GlobalVars.Instance.gameURL);
        GoogleAnalyticsController.reportVersionButtonEvent();
    }


    void GotoMaintenance()
    {
        GoogleAnalyticsController.reportMaintenanceScreen();
    }

    void GotoMainMenu()
    {
        GoogleAnalyticsController.reportLaunchAppEvent();
        GoogleAnalyticsController.reportMainMenuScreen();
        // The next scene loads only after duration seconds.
        StartCoroutine(GoHome(duration));
    }
}
