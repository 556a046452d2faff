/*
 * Shows banner ads using sprites held in GlobalVars, opens a banner's link when it is clicked and
 * reports each click to GoogleAnalyticsController. Awake publishes the component through a static
 * field. Start fills the banner and thanks-banner slots with one sprite per BannerList entry and
 * shows their buttons. The results and main banners share one rotating index,
 * GlobalVars.Instance.thisAd, which Initialize seeds once and rotateAd advances;
 * ResultsBannerClick, MainBannerClick and the parameterless OpenURL all read that same index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BannerController : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake with no check, so a later instance replaces an earlier one.
    /// </summary>
    public static BannerController _instance = null;
    public static BannerController Instance {
        get {
            return _instance;
        }
    }

    public Image ResultsBanner;
    public List<Image> ThanksBannerImages;
    public List<GameObject> ThanksBannerButtons;
    public Image MainBanner;
    public GameObject MainBannerButton;
    public List<Image> BannerImages;
    public List<GameObject> BannerButtons;

    private bool Initialized;

    void Awake() {
        _instance = this;

    }

    // Use this for initialization
    void Start () {
        // The loop is bounded by BannerList.Count but indexes serverImages and all four slot
        // lists, so each of them needs at least that many entries.
        for (int i=0; i<GlobalVars.Instance.BannerList.Count; i++) {
            BannerImages[i].sprite = GlobalVars.Instance.serverImages[i].sprite;
            BannerButtons[i].SetActive(true);
            ThanksBannerImages[i].sprite = GlobalVars.Instance.serverImages[i].sprite;
            ThanksBannerButtons[i].SetActive(true);
        }
    }

    public void Initialize() {
        if (!Initialized) {
            Initialized = true;
            // Seeding 3 means rotateAd's increment shows index 4 first, or index 0 when
            // BannersToShow is 4 or less.
            GlobalVars.Instance.thisAd = 3;
            rotateAd();
        }
    }

    public void OpenURL() {
        OpenURL(GlobalVars.Instance.thisAd);
    }

    public void OnBannerClicked(int index) {
        Application.OpenURL(GlobalVars.Instance.BannerList[index].bannerURL);
        GoogleAnalyticsController.reportBannerButtonEvent(index, GlobalVars.Instance.BannerList[index].bannerURL);
    }

    public void ResultsBannerClick() {
        Application.OpenURL(GlobalVars.Instance.BannerList[GlobalVars.Instance.thisAd].bannerURL);
        GoogleAnalyticsController.reportResultsBannerEvent(GlobalVars.Instance.BannerList[GlobalVars.Instance.thisAd].bannerURL);
    }

    public void ThanksBannerClick(int index) {
        Application.OpenURL(GlobalVars.Instance.BannerList[index].bannerURL);
        GoogleAnalyticsController.reportThanksBannerEvent(index, GlobalVars.Instance.BannerList[index].bannerURL);
    }

    public void MainBannerClick() {
        // The int overload opens the link and returns the URL, so the same URL is passed to the
        // analytics report.
        GoogleAnalyticsController.reportMainBannerEvent(OpenURL(GlobalVars.Instance.thisAd));
    }

    public string OpenURL(int ad) {
        string ourURL = GlobalVars.Instance.BannerList[ad].bannerURL;
        Application.OpenURL(ourURL);
        return ourURL;
    }

    public void rotateAd() {
        GlobalVars.Instance.thisAd++;
        // Wraps the index back to zero; with BannersToShow 5, index 4 goes to 5 and then resets to
        // 0.
        if (GlobalVars.Instance.thisAd >= GlobalVars.Instance.BannersToShow) { GlobalVars.Instance.thisAd = 0; }
        // Both banners always show the same sprite, taken from the rotated index.
        ResultsBanner.sprite = GlobalVars.Instance.serverImages[GlobalVars.Instance.thisAd].sprite;
        MainBanner.sprite = GlobalVars.Instance.serverImages[GlobalVars.Instance.thisAd].sprite;
    }
}
