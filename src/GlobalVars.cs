using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

public class GlobalVars : MonoBehaviour
{

	public static GlobalVars _instance = null;
	public static GlobalVars Instance
	{
		get {return _instance;}

	}
	
	private string SERVERFOLDER = "release/";
	public bool DEBUG;
	public bool FIRSTRUNDEBUG;
	public bool TESTINGAMAZONBYPASS;
	public bool RESETSKINSDEBUG;
	
	[NonSerialized] 
	public bool STOREBYPASS;
	[NonSerialized] 
	public bool FIRETV;
	
	public Text DebugText;
	public Text DebugTextTimerServer;
	public Text DebugTextTimerAmazon;
	public Text DebugTextTimerTotal;
	
	[NonSerialized]
	public bool purchaseComplete; //set to true inside PurchaseResult()
	[NonSerialized]
	public bool PurchasesDownloaded = false;
	[NonSerialized]
	public int gameUnlocked = 0; //1 if player has bought the game already, and thus doesnt need to submit a lives request. 
	[NonSerialized]
	public int adsUnlocked = 0; //1 if player has bought the game already, and thus doesnt need to view ads. 
	[NonSerialized]
	public int extremeUnlocked = 0; //1 if player has bought extreme mode already, and thus inapp requests should not appear. 
	[NonSerialized]
	public bool AdPlaying; //2019-03-27 new var. since we got a mopub ad. ads use two responses - "completed" and "skipped", whereas the other api uses "How was the ad?"
	[NonSerialized]
	public int LivesVersion;
	[NonSerialized]
	public string LivesSku;
	[NonSerialized]
	public string RegularPriceSku;
	[NonSerialized]
	public int SaleOn;
	
	[NonSerialized]
	public int TriesAmount; // this is the amount of game tries bought in an InApp purchase. If 5, and PlaysPerAd is also 5, then real players would need to watch 1 ad for every 1 in-app purchase.
	[NonSerialized]
	public int MaxLives; //this needs to match inside the apps manifest AND gamemanager.cs
	[NonSerialized]
	public List<float> Speeds;
	[NonSerialized]
	public List<int> SpeedMilestones;
	[NonSerialized]
	public List<int> ExtremeSpeedMilestones;
	[NonSerialized]
	public List<int> TutorialSpeedMilestones;
	[NonSerialized]
	public int TutorialSpeedIndex;
	[NonSerialized]
	public bool ExtremeMode = false;
	[NonSerialized]
	public List<float> ExtremeSpeeds;
	[NonSerialized]
	public string ExtremeSku;
	[NonSerialized]
	public string ExtremeRegularSku;
	[NonSerialized]
	public int ExtremeSaleOn;
	
	[NonSerialized]
	public string TriesSku = "com.ixvanix.srtries01";
	public List<Image> serverImages;
	[NonSerialized]
	public List<Banners> BannerList;
	/// <summary>
	/// This is the amount CanGetFreeLives adds once per day.
	/// </summary>
	[NonSerialized]
	public int freeLives = 15;
	[NonSerialized]
	public int PlaysPerAd = 5;
	/// <summary>
	/// A value of 0 means freeLives is used instead.
	/// </summary>
	[NonSerialized]
	public int LivesPerAd = 15; //if 0, will use freeLives
	[NonSerialized]
	public int BannersToShow;
	[NonSerialized]
	public int AdCounter; //used in ads conditional
	[NonSerialized]
	public int FreeLivesClaimed = 0;
    [NonSerialized]
	public bool RewardAd;
	[NonSerialized]
	public int NotificationsDay1 = 1;
	[NonSerialized]
	public int NotificationsDay2 = 3;
	[NonSerialized]
	public int NotificationsDay3 = 6;
    [NonSerialized]
    public bool ExtremeOn;
	[NonSerialized]
	public int TutorialCounter = 0;
	[NonSerialized]
	public int TutorialLimit = 10; //used to show a tutorial for extreme mode.
	[NonSerialized]
	public DateTime LastDay = System.DateTime.Today;
	[NonSerialized]
	public string UserGUID;
	
	[NonSerialized]
	public StoreStates StoreState = StoreStates.HOME;
	public bool DEBUGEditorPurchaseSuccess = false;
	
	
	[NonSerialized]
	public string gameURL = "https://play.google.com/store/apps/details?id=com.ixvanix.switchyroad";


    [NonSerialized]
	public string bannerURL1;
	[NonSerialized]
	public string bannerURL2;
	[NonSerialized]
	public string bannerURL3;
	[NonSerialized]
	public string bannerURL4;
	
	[NonSerialized]
	public string bannerTVURL1;
	[NonSerialized]
	public string bannerTVURL2;
	[NonSerialized]
	public string bannerTVURL3;
	[NonSerialized]
	public string bannerTVURL4;
	
	[NonSerialized]
	public List<ResultsBanner> ResultsBanners;
	[NonSerialized]
	public string imageURL1 = "http://content.example/android/adfiles/amazon/adlos.png";
	[NonSerialized]
	public string imageURL2 = "http://content.example/android/adfiles/amazon/adwok.png";
	[NonSerialized]
	public string imageURL3 = "http://content.example/android/adfiles/amazon/adfrosty.png";


	[NonSerialized]
	public int ADMINFILEVERSION = 1; //DEV: this might have to be republished with every new datafile release

  [NonSerialized]
  public string ServerMaintenance = "off";
  [NonSerialized]
  public string SalesFlag = "on";
  [NonSerialized]
  public string ForcedUpdateFlag = "on"; //New SR forces update below "versionNumber", which we can change in the datafile. Use this to turn it off in the case of a very serious issue, and force users to stay on current version. Or a holiday.

	//DEV: This is a fallback in case the data file doesn't have the main version number correctly! Very important when submitting the app.
	//this is the default app versionNumber available
	[NonSerialized]
	public int DEFAULTVERSIONUMBER = 1110012; //YYMMDDHH
	//this is the current app version in release (set with the versionName in android manifest AND PLAYER SETTINGS)
	[NonSerialized]
	public int versionNumber = 1110002; //YYMMDDHH

	[NonSerialized]
	public string datafilebaseurl = "http://content.example/android/datafiles/googleplay/switchyroad/";
	[NonSerialized]
	private string datafilename = "gamedata04202018.txt";
	[NonSerialized]
	private string adminfilename = "switchyadmin.txt";
	[NonSerialized]
	private string admintestfilename = "switchyadmintest.txt";
	[NonSerialized]
	public string GADEBUG = "off";

	[NonSerialized]
	public int StartingLives = 5;
	[NonSerialized]
	public int TimeoutTimer = 1000; //in MILLI second. 1000
	[NonSerialized]
	public int FreeLivesAmount;
	[NonSerialized]
	public int FreeLivesMinutes;
    [NonSerialized]
	public int FreeCoins;  //set in datafile
    [NonSerialized]
	public int TotalLaunches;
    [NonSerialized]
	public int TotalPlays;

	//IAP PURCHASABLE SKUS
	[NonSerialized]
	public string sku1 = "SR1"; //this must match the Store.cs->ProductNames element for google play store
	[NonSerialized]
	public string sku2 = "SR2";
	[NonSerialized]
	public string sku3 = "SR3";
	[NonSerialized]
	public string sku0 = "SR0"; //Remove Ads purchasesku


	[NonSerialized]
	public List<Codes> CodeList;
	[NonSerialized]
	public bool ServerError;

	[NonSerialized]
	public Dictionary<string, string> AmazonProductList = new Dictionary<string, string>();

	public enum LoadingState {AppStart, LoadingAdmin, LoadingAdminFinished, LoadingData, LoadingDataFinished, LoadingPromo, LoadingPromoFinished, LoadingTimeOut, GetIAPUser, GetIAPUserFinished, GetIAPPurchasePrices, GetIAPPurchasePricesFinished, GetIAPGetPrevious, GetIAPGetPreviousFinished, ServerAllDataFinished, ServerError, StartMenus, NetworkError, IAPInit, IAPInitFinished};
	[NonSerialized]
	public LoadingState IsLoading;

	public enum StoreStates {HOME, PAUSE, RESULTS};

	private int lives;
	public event Action<int> OnLivesChange;
	
	[NonSerialized]
	public int TotalCoins;
	[NonSerialized]
	public string PriceUnlock;
	[NonSerialized]
	public string PriceTries;
	[NonSerialized]
	public List<string> GoogleSkus;
	public int Lives
	{
		get{return lives;}
		// Every assignment, including Lives-- and Lives += n, fires OnLivesChange with the new
		// value.
		set{lives = value; Debug.Log("Set Lives = " + lives); if (OnLivesChange != null) OnLivesChange(lives);}
	}

	public event Action<int> OnNotEnoughCoins;
	public void NotEnoughCoinsTrigger()
	{
		if (OnNotEnoughCoins != null)
			OnNotEnoughCoins(TotalCoins);
	}
	
	public event Action<GameObject, Vector3> OnStoreScroll;
	public void OnStoreScrollTrigger(GameObject target, Vector3 localPosition)
	{
		if (OnStoreScroll != null)
			OnStoreScroll(target, localPosition);

	}
	
	public event Action<GameObject, Vector3> OnSkinsScroll;
	public void OnSkinsScrollTrigger(GameObject target, Vector3 localPosition)
	{
		if (OnSkinsScroll != null)
			OnSkinsScroll(target, localPosition);

	}
	
	[NonSerialized]
	public bool soundsOn;
	[NonSerialized]
	public bool musicOn;
	[NonSerialized]
	public bool voicesOn;

	void Awake()
	{
		//USING THIS B/C FIRE TV DOES NOT COUNT AS TABLET OR TV, VERY STUPID
		FIRETV = SystemInfo.deviceModel.ToLower().Contains("aft");
		
		// The newest instance always becomes Instance, but only the first one is kept across scene
		// loads; created is static, so later copies are not marked DontDestroyOnLoad.
		_instance = this;
		if (!created)
		{
			DontDestroyOnLoad(this.gameObject);
			created = true;
		}
	}

	private static bool created = false;



	public void SetData()
	{
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // "savedFirstRun" holds a launch count, not a flag; 0 (the PlayerPrefs default when the
        // key is absent) means this is the first launch.
        TotalLaunches = PlayerPrefs.GetInt("savedFirstRun");
		
		thisAd = 0;
		
		//dev, force a 0 here
		if (FIRSTRUNDEBUG)
			TotalLaunches = 0;
		
        // First run seeds lives and coins from StartingLives and FreeCoins, so those must already
        // hold their data-file values before SetData is called.
        if (TotalLaunches == 0) //if first run, set starting values
        {
           Debug.Log("Running for the first time!");
			Lives = StartingLives;
			TotalCoins = FreeCoins;
			Debug.Log("StartingLives = " + StartingLives + " Lives = " + Lives);
			
			soundsOn = true;
			musicOn = true;
			gameUnlocked = 0;
			adsUnlocked = 0;
			extremeUnlocked = 0;
			TutorialSpeedIndex = 0;
			UserGUID = System.Guid.NewGuid().ToString();
			TotalPlays = 0;
			Welcome = true;

            SaveData();
        }
        else
        {
            LoadData();
        }

        // The count is bumped after load or save, so the first launch stores 1 and every later
        // launch takes the LoadData path.
        TotalLaunches++;
        PlayerPrefs.SetInt("savedFirstRun", TotalLaunches);
    }

	private void LoadData(){
		Lives = PlayerPrefs.GetInt("lives");
        Debug.Log("Loading Data: " + Lives);
        // Clamps stored values below zero so SubtractLives and CanGetFreeLives never see negative
        // lives.
        if(Lives < 0)
        {
            Lives = 0;
        }

		TotalCoins = PlayerPrefs.GetInt("snowflakes");
		
		soundsOn = PlayerPrefs.GetInt("soundsOn") != 0 ? true:false;
		musicOn = PlayerPrefs.GetInt("musicOn") != 0 ? true:false;
		
		//if != 1, then player can watch ads, and we must load the value 'gameUnlocked'
		if (gameUnlocked != 1)
			gameUnlocked  = PlayerPrefs.GetInt("gameUnlocked");

		if (extremeUnlocked != 1)
			extremeUnlocked = PlayerPrefs.GetInt("extremeUnlocked");
			
		adsUnlocked = PlayerPrefs.GetInt("adsUnlocked");
		
		// "TEST_GUID" is only the fallback for a missing key; it and any empty value are replaced
		// by a fresh GUID, which reaches storage on the next SaveData.
		UserGUID = PlayerPrefs.GetString("userguid", "TEST_GUID");
		if (UserGUID == null || UserGUID == "" || UserGUID == "TEST_GUID")
			UserGUID = System.Guid.NewGuid().ToString();
		
		TotalPlays = PlayerPrefs.GetInt("TotalPlays");
		
		int MyLivesVersion = PlayerPrefs.GetInt("LivesVersion");
		
		// Raising LivesVersion in a release resets every returning player to StartingLives once;
		// SaveData then stores the new version so the reset does not repeat.
		if (MyLivesVersion < LivesVersion){
			Lives = StartingLives;
			SaveData();
		}
		
		string LastDayString =  PlayerPrefs.GetString("LastDay", "none");
		
		// Without a saved LastDay the field keeps its initial value of today, so the free-life
		// grant cannot happen until a later day.
		if (LastDayString != "none")
			LastDay = Convert.ToDateTime(LastDayString);
			
		FreeLivesClaimed = PlayerPrefs.GetInt("FreeLivesClaimed");
		
		TutorialSpeedIndex =  PlayerPrefs.GetInt("TutorialSpeedIndex");

	}
	
	public void SaveData()
    {
        // Same clamp as LoadData, so a negative count is never written.
        if(Lives < 0)
        {
            Lives = 0;
        }
        Debug.Log("Saving Data: " + Lives);
        PlayerPrefs.SetInt("lives", Lives);
		PlayerPrefs.SetInt("snowflakes", TotalCoins);
		PlayerPrefs.SetInt("LivesVersion", LivesVersion);
		
		PlayerPrefs.SetInt("soundsOn", soundsOn ? 1:0);
		PlayerPrefs.SetInt("musicOn", musicOn ? 1:0);
		// LastDay and FreeLivesClaimed are not written here; LoadData reads them from keys set
		// elsewhere.
		PlayerPrefs.SetInt("gameUnlocked", gameUnlocked);
		PlayerPrefs.SetInt("extremeUnlocked", extremeUnlocked);
		PlayerPrefs.SetInt("adsUnlocked", adsUnlocked);
		PlayerPrefs.SetString("userguid", UserGUID);
		PlayerPrefs.SetInt("TotalPlays", TotalPlays);
		PlayerPrefs.SetInt("TutorialSpeedIndex", TutorialSpeedIndex);
		
		PlayerPrefs.Save();
    }

	public string GetDataURL()
	{
		// Result is base URL, then folder, then file name, so datafilebaseurl must end in "/" and
		// SERVERFOLDER must end in "/" too.
		string url = datafilebaseurl;
		url += SERVERFOLDER;
		url += datafilename;
		return url;
	}

	public string GetAdminURL()
	{
		string url = datafilebaseurl;
		url += SERVERFOLDER;
		// Only the "debug/" folder uses the test admin file; any other folder value gets the
		// normal admin file. With the default "release/" the result is datafilebaseurl +
		// "release/switchyadmin.txt".
		if (SERVERFOLDER == "debug/")
			url += admintestfilename;
		else
			url += adminfilename;
		return url;
	}

	public void SubtractLives()
	{
		TotalPlays++;
		// AdCounter rises on every play, including unlocked and extreme plays, unlike Lives which
		// only drops for locked players with lives left.
		AdCounter++;
		// Lives only drop while above zero and the game is still locked; a player at zero or with
		// gameUnlocked == 1 falls through to the extreme or unlocked analytics branch instead.
		if (Lives != 0 && gameUnlocked == 0){
			Lives--;
			GoogleAnalyticsController.reportGameplayFreeScreen();
			if (Lives == 0){
				
				// LastDay is written to PlayerPrefs before the notification call because
				// NotifyFreeLives is expected to read it, as its own comment says.
				string lastday = LastDay.ToString("G");
				PlayerPrefs.SetString("LastDay", lastday);
				PlayerPrefs.Save();
				
				// A notification for free lives is only scheduled while the daily grant is still
				// unclaimed; once FreeLivesClaimed is 1 the pending day reminders are cancelled
				// instead.
				if (FreeLivesClaimed == 0)
					NotificationsController.Instance.NotifyFreeLives(); //this must happen after the lastday is set!
				else
					NotificationsController.Instance.CancelDays();
				
			}
		}
        else if(Instance.ExtremeMode)
        {
            GoogleAnalyticsController.reportGameplayExtremeScreen();
        }
        else
        {
            GoogleAnalyticsController.reportGameplayUnlockedScreen();
        }
		
		// Saves on every play so TotalPlays and Lives survive a crash right after a round.
		SaveData();
	}
	
	void OnApplicationPause(bool paused)
	{
	}
	
	public bool CanGetFreeLives()
	{
		if (Instance.gameUnlocked == 1)
			return false;
		
        // All three must hold: LastDay strictly before today, no earlier claim, and zero lives.
        // Because LastDay is stamped to today here, a second call on the same day returns false
        // even if lives are spent again.
        if (LastDay < DateTime.Today && FreeLivesClaimed == 0 && Lives == 0){

			//GET FREE LIVES
			LastDay = System.DateTime.Today;
			// Adds freeLives, not LivesPerAd or FreeLivesAmount, so with the default of 15 a
			// player at 0 ends with 15 lives.
			Lives += freeLives;
			FreeLivesClaimed = 1;
			
			// The "G" format is what LoadData parses back with Convert.ToDateTime, so both must
			// run under the same culture for the round trip to hold.
			string lastday = LastDay.ToString("G");
			PlayerPrefs.SetString("LastDay", lastday);
			// Writes these keys directly instead of calling SaveData, which never stores LastDay
			// or FreeLivesClaimed.
			PlayerPrefs.SetInt("lives", Lives);
			PlayerPrefs.SetInt("FreeLivesClaimed", FreeLivesClaimed);
			PlayerPrefs.Save();
            return true;
		}else{
			return false;
		}
	}
	
    public class Banners
    {
        public string bannerURL;
        public string imageURL = "http://content.example/android/adfiles/googleplay/adsss.png";
    }

	public class ResultsBanner
	{
		public int ID;
		public string Promotion;
		public string ImageURL;
		public Texture2D BannerImage;
		string BannerType = ".png";
		public IEnumerator GetBannerImageFromServerAndSave(int index) 
		{
			WWW www = new WWW(ImageURL);
	        yield return www;
			
			// On a failed request BannerImage keeps its previous value, which is null if no image
			// has loaded yet.
			if (string.IsNullOrEmpty(www.error))
			{
				BannerImage = www.texture;
			}
			
			// The WWW object is disposed on both success and failure, so the texture is taken out
			// before this call.
			www.Dispose();
			www = null;
		}
	}
	
	public class Codes
	{
		public int tries;
		public string code = string.Empty;
	}

    public Texture2D DEFAULTIMAGE1;
    public Texture2D DEFAULTIMAGE2;
    public Texture2D DEFAULTIMAGE3;
    public bool HackScrollToUpgrades;



    private enum Languages
        {
            ENGLISH,
            SPANISH,
            FRENCH,
            PORTUGUESE,
            NONE = -1
        } 

    [NonSerialized]
	public int bannersLoaded;
	[NonSerialized]
	public int thisAd = 0;
	public Image serverImage;
	private byte[] arr = new byte[100];
	int[] ads = new int[10];
	[NonSerialized]
	private int DEFAULTSTARTINGLIVES = 5;
	[NonSerialized]
	private int DEFAULTMAXLIVES = 5;
	[NonSerialized]
	private int DEFAULTFREELIVESAMOUNT = 1;
	[NonSerialized]
	private int DEFAULTFREELIVESMINUTES = 10;
	
	[NonSerialized]
	public string DEFAULTBANNERURL1 = "https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.lotsoslots2017";
	[NonSerialized]
	public string DEFAULTBANNERURL2 = "https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.wokrabbitamzfiretv";
	[NonSerialized]
	public string DEFAULTBANNERURL3 = "https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.superspaceserpentfiretv";
	
	[NonSerialized]
	public string DEFAULTBANNERTVURL1 = "https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.lotsoslots2017tv";
	[NonSerialized]
	public string DEFAULTBANNERTVURL2 = "https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.wokrabbitamzfiretv";
	[NonSerialized]
	public string DEFAULTBANNERTVURL3 = "https://www.amazon.com/gp/mas/dl/android?p=com.ixvanix.superspaceserpentfiretv";
    
	[NonSerialized]
	public string DEFAULTIMAGEURL1 = "http://content.example/android/adfiles/amazon/adlos.png";
	[NonSerialized]
	public string DEFAULTIMAGEURL2 = "http://content.example/android/adfiles/amazon/adwok.png";
	[NonSerialized]
	public string DEFAULTIMAGEURL3 = "http://content.example/android/adfiles/amazon/adsss.png";
	
	//PURCHASABLE SKUS
	[NonSerialized]
	private string DEFAULTPURCHASESKU1 = "frostyjump2coins1"; //gates 100
	[NonSerialized]
	private string DEFAULTPURCHASESKU2 = "frostyjump2coins2"; //gates 600
	[NonSerialized]
	private string DEFAULTPURCHASESKU3 = "frostyjump2coins3"; //gates 1300
	[NonSerialized]
	private string DEFAULTPURCHASESKU4 = "frostyjump2coins4"; //gates 3500
	[NonSerialized]
	private string DEFAULTPURCHASESKU5 = "frostyjump2coins5"; //10,000
	[NonSerialized]
	private string DEFAULTPURCHASESKUSUPERCHARGE = "frostyjump2supercharge"; //sku6
	[NonSerialized]
	private string DEFAULTPURCHASESKUUNLOCK = "frostyjump2unlock"; //sku0
	
	
	public bool Welcome; //welcome screens
}
