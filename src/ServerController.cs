/*
 * Downloads two JSON configuration files, the admin file and the game data, and parses them with
 * SimpleJSON into the GlobalVars singleton. It also downloads the banner images. Each step writes
 * GlobalVars.Instance.IsLoading, so LoadScreenController's Update knows when to call GetAdminData
 * and, once banners are counted, GetGameData. When a download fails, the same parser runs on the
 * text already held in the string fields, which is the embedded default unless an earlier download
 * replaced it, and ServerError is set. Because a single instance persists across scenes,
 * coroutines started here keep running through scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;
using UnityEngine.Networking;

public class ServerController : MonoBehaviour {

    /// <summary>
    /// Holds the most recent download coroutine, started by either GetAdminData or GetGameData.
    /// </summary>
    Coroutine Loading;

    static bool created = false;

    void Awake()
    {
        // The static flag keeps only the first instance. Any later copy is destroyed.
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }




    //Default data
    private string jsonAdmin = @"{
    ""AdminFileVersion"": ""1"",
    ""Features"": [
    {
        ""ServerMaintenance"": ""off"",
        ""Sales"": ""on"",
	""PromoVersion"": ""1"",
	""PromoFileName"": ""promo1.txt"",
        ""ForcedUpdate"": [
		{
            ""Flag"": ""on"",
            ""Data"": ""1110011""
        }
		],
        ""DataAccess"": [
		{
            ""Flag"": ""on"",
            ""Data"": ""http://content.example/android/datafiles/googleplay/switchyroad/""
		}
    	],
        ""Ads"": [
		{
            ""Flag"": ""on"",
""BannersToShow"": ""3"",
            ""Banners"": [
			{
                ""id"": ""1"",
                ""bannerurl"": ""https://play.google.com/store/apps/details?id=com.gamecomobile.wokrabbitgoogle"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.frostyjumptv"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adwok.png""
            }, 
			{
                ""id"": ""2"",
                ""bannerurl"": ""https://play.google.com/store/apps/details?id=com.gamecomobile.frostyjumpgoogle"",
                ""bannerTVurl"": ""https://www.amazon.com/gp/mas/dl/android?p=com.gamecomobile.wokrabbitamzfiretv"",
                ""imageurl"": ""http://content.example/android/adfiles/amazon/adfrosty.png""
            },		
	    {
                ""id"": ""3"",
                ""bannerurl"": ""https://play.google.com/store/apps/details?id=com.gamecomobile.lotsoslotsgoogle"",
                ""bannerTVurl"": ""https://play.google.com/store/apps/details?id=com.gamecomobile.lotsoslotsgoogle"",
                ""imageurl"": ""http://content.example/android/adfiles/googleplay/adlos.png""
            }	
            ]
		}
        ]
 
    }
    ]
}";

    //Default data
    private string jsonPromo = @"{
	""PromoOn"": ""0"",
	""PromoImageURL"": ""http://content.example/android/adfiles/amazon/frosty/frostypromo20180306.png"",
	""PromoAction"": ""BuyCoins"",
	""PromoButtonText"": ""Buy Now"",
	""PromoAmount"": ""4000"",
	""PromoSKU"": ""frostyjump2promo01"",
	""PromoPrice"": ""$1.99"",
	""PromoButtonX"": ""0"",
	""PromoButtonY"": ""24"",
	""PromoButtonWidth"": ""320"",
	""PromoButtonHeight"": ""110""
}";

    //Default data
    private string jsonData = @"{
    ""googleAnalyticsDebug"": ""off"",
    ""startingLives"": ""10"",  
""freeLives"": ""5"", 
	""freeLivesNextDay"": ""0"", 
	""freeLivesMinutes"": ""1440"",
	""MaxLives"": ""5"",
    ""LivesVersion"": ""2"",
    ""UnlockSku"": ""com.gamecomobile.sr1"", 
    ""RegularPriceSku"": ""com.gamecomobile.sr3"",
	""PriceUnlock"": ""$1.99"",
	""PriceTries"": ""$0.99"",
    ""SaleOn"": ""0"",
    ""PlaysPerAd"": ""5"", 
	""LivesPerAd"": ""15"", 
	""NotificationsDay1"": ""1"",
	""NotificationsDay2"": ""3"",
	""NotificationsDay3"": ""6"",
    ""Speeds"": [
        ""0.24"",
        ""0.22"",
	""0.18"",
        ""0.17""
    ],
""ExtremeSpeeds"": [
        ""0.17"",
        ""0.16"",
	""0.15"",
        ""0.14""
    ],
    ""SpeedMilestones"": [
        ""0"",
        ""8"",
        ""16"",
	""25"" 
    ],
    ""ExtremeSpeedMilestones"": [
        ""0"",
        ""25"",
        ""50"",
	""75"" 
    ],
""TutorialSpeedMilestones"": [
        ""25"",
        ""50""
    ],
	""Codes"": [
			{
                ""id"": ""1"",
                ""code"": ""branedex"",
                ""tries"": ""5""
            }, 
			{
                ""id"": ""2"",
                ""code"": ""primeday"",
                ""tries"": ""5""
            }, 
			{
                ""id"": ""3"",
                ""code"": ""playslots"",
                ""tries"": ""5""
            }     
            ]
        
} ";



    public void GetAdminData()
    {
        Debug.Log("Amazontrack GetAdminData");
        // The state is set before the coroutine starts, so Update leaves the AppStart branch and
        // does not start a second download on the next frame.
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingAdmin;
        Loading = StartCoroutine(getAdminJSON());
    }

    IEnumerator getAdminJSON()
    {
        Debug.Log("Amazontrack getAdminJSON");
        WWW www = new WWW(GlobalVars.Instance.GetAdminURL());
        // Yielding a WWW suspends the coroutine until the request finishes or fails.
        yield return www;

        // The result is used only if the state is still LoadingAdmin. If something changed it
        // during the wait, for example to LoadingTimeOut, the response is dropped but the request
        // is still disposed.
        if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingAdmin)
        {
            if (www.error == null)
            {
                // Storing the response in jsonAdmin makes it the text that parseAdminJSON reads. A
                // later failed attempt would fall back to this text rather than the embedded
                // default.
                jsonAdmin = www.text;
                Debug.Log("DataFile parseAdminJSON");
                parseAdminJSON();
            }
            else
            {
                // On failure, the held text is still parsed so that GlobalVars gets usable values
                // and the state reaches LoadingAdminFinished. The ServerError flag records the
                // failure.
                parseAdminJSON();
                GlobalVars.Instance.ServerError = true;
            }

            // Runs after parsing because SetBanners walks BannerList, which parseAdminJSON
            // rebuilds.
            SetBanners();



        }
        www.Dispose();
    }


    public void GetGameData()
    {
        Debug.Log("Amazontrack GetGameData");
        // Same pattern as GetAdminData: setting LoadingData takes Update out of the
        // LoadingPromoFinished branch before the download begins.
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingData;
        Loading = StartCoroutine(getJSON());
    }

    IEnumerator getJSON()
    {
        
        Debug.Log("Amazontrack getJSON");
        WWW www = new WWW(GlobalVars.Instance.GetDataURL());
        yield return www;

        // The response is kept only if no other state replaced LoadingData during the download.
        if (GlobalVars.Instance.IsLoading == GlobalVars.LoadingState.LoadingData)
        {
            if (www.error == null)
            {
                jsonData = www.text;
                Debug.Log("DataFile getJSON parseJSON");
                parseJSON();
            }
            else
            {
                // As with the admin file, the held jsonData text is parsed before the failure is
                // flagged.
                parseJSON();
                GlobalVars.Instance.ServerError = true;
            }
        }
        www.Dispose();


    }

    private void parseAdminJSON()
    {
        Debug.Log("Amazontrack parseAdminJSON");
        // Every admin field is read from Features[0]. versionNumber comes from
        // ForcedUpdate[0].Data, and CheckVersion compares it against DEFAULTVERSIONUMBER.
        var jsonNode = JSON.Parse(jsonAdmin);

        GlobalVars.Instance.ADMINFILEVERSION = jsonNode["AdminFileVersion"];
        GlobalVars.Instance.ServerMaintenance = jsonNode["Features"][0]["ServerMaintenance"];
        GlobalVars.Instance.SalesFlag = jsonNode["Features"][0]["Sales"];
        GlobalVars.Instance.ForcedUpdateFlag = jsonNode["Features"][0]["ForcedUpdate"][0]["Flag"];
        GlobalVars.Instance.versionNumber = jsonNode["Features"][0]["ForcedUpdate"][0]["Data"];



        // The loop count comes from BannersToShow, not from the length of the Banners array. With
        // the default data, "3" gives three Banners entries built from indices 0 to 2.
        GlobalVars.Instance.BannersToShow = jsonNode["Features"][0]["Ads"][0]["BannersToShow"].AsInt;
        // A new list is made on every parse, so reparsing replaces the banners instead of
        // appending to them.
        GlobalVars.Instance.BannerList = new List<GlobalVars.Banners>();

        for (int i = 0; i < GlobalVars.Instance.BannersToShow; i++)
        {
            GlobalVars.Banners theBanner = new GlobalVars.Banners();
            // FIRETV picks bannerTVurl, otherwise bannerurl is used. imageurl is read in both
            // cases.
            if (GlobalVars.Instance.FIRETV == true)            
            {
                theBanner.bannerURL = jsonNode["Features"][0]["Ads"][0]["Banners"][i]["bannerTVurl"];
            }
            else
            {
                theBanner.bannerURL = jsonNode["Features"][0]["Ads"][0]["Banners"][i]["bannerurl"];
            }
            theBanner.imageURL = jsonNode["Features"][0]["Ads"][0]["Banners"][i]["imageurl"];
            GlobalVars.Instance.BannerList.Add(theBanner);

        }
        // After this, Update waits for bannersLoaded to reach BannersToShow before the game data
        // is requested.
        GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingAdminFinished;
    }

    private void parseJSON()
    {
        Debug.Log("Amazontrack parseJSON");
        Debug.Log("DataFile parseJSON start");
        var jsonNode = JSON.Parse(jsonData);

        GlobalVars.Instance.GADEBUG = jsonNode["googleAnalyticsDebug"];


        // AsInt converts the JSON string values, so "10" becomes 10.
        GlobalVars.Instance.StartingLives = jsonNode["startingLives"].AsInt;
        Debug.Log("GlobalVars.Instance.StartingLives = " + GlobalVars.Instance.StartingLives);
        GlobalVars.Instance.LivesVersion = jsonNode["LivesVersion"].AsInt;

        GlobalVars.Instance.LivesSku = jsonNode["UnlockSku"];
        GlobalVars.Instance.RegularPriceSku = jsonNode["RegularPriceSku"];
        GlobalVars.Instance.PriceUnlock = jsonNode["PriceUnlock"];
        GlobalVars.Instance.PriceTries = jsonNode["PriceTries"];
        GlobalVars.Instance.SaleOn = jsonNode["SaleOn"].AsInt;
        GlobalVars.Instance.ExtremeSaleOn = jsonNode["ExtremeSaleOn"].AsInt;

        GlobalVars.Instance.freeLives = jsonNode["freeLives"].AsInt;
        GlobalVars.Instance.PlaysPerAd = jsonNode["PlaysPerAd"].AsInt;
        GlobalVars.Instance.LivesPerAd = jsonNode["LivesPerAd"].AsInt;

        // These are day counts that NotificationsController later turns into seconds with
        // DaysToSeconds.
        GlobalVars.Instance.NotificationsDay1 = jsonNode["NotificationsDay1"].AsInt;
        GlobalVars.Instance.NotificationsDay2 = jsonNode["NotificationsDay2"].AsInt;
        GlobalVars.Instance.NotificationsDay3 = jsonNode["NotificationsDay3"].AsInt;


        // SKUs go in this order: UnlockSku first, then RegularPriceSku, then the tries sku.
        GlobalVars.Instance.GoogleSkus = new List<string>();
        GlobalVars.Instance.GoogleSkus.Add(GlobalVars.Instance.LivesSku);
        GlobalVars.Instance.GoogleSkus.Add(GlobalVars.Instance.RegularPriceSku);
        GlobalVars.Instance.GoogleSkus.Add(GlobalVars.Instance.TriesSku);


        // Fresh lists on each parse mean a second parse replaces the values instead of appending.
        // The counts follow the JSON arrays: the defaults give 4 Speeds, 4 ExtremeSpeeds, 4
        // SpeedMilestones, 4 ExtremeSpeedMilestones and 2 TutorialSpeedMilestones.
        GlobalVars.Instance.Speeds = new List<float>();
        GlobalVars.Instance.ExtremeSpeeds = new List<float>();
        GlobalVars.Instance.SpeedMilestones = new List<int>();
        GlobalVars.Instance.ExtremeSpeedMilestones = new List<int>();
        GlobalVars.Instance.TutorialSpeedMilestones = new List<int>();

        for (int i = 0; i < jsonNode["Speeds"].Count; i++)
        {
            GlobalVars.Instance.Speeds.Add(jsonNode["Speeds"][i].AsFloat);
        }
        for (int j = 0; j < jsonNode["ExtremeSpeeds"].Count; j++)
        {
            GlobalVars.Instance.ExtremeSpeeds.Add(jsonNode["ExtremeSpeeds"][j].AsFloat);
        }
        for (int k = 0; k < jsonNode["SpeedMilestones"].Count; k++)
        {
            GlobalVars.Instance.SpeedMilestones.Add(jsonNode["SpeedMilestones"][k].AsInt);
        }
        for (int l = 0; l < jsonNode["ExtremeSpeedMilestones"].Count; l++)
        {
            GlobalVars.Instance.ExtremeSpeedMilestones.Add(jsonNode["ExtremeSpeedMilestones"][l].AsInt);
        }
        for (int m = 0; m < jsonNode["TutorialSpeedMilestones"].Count; m++)
        {
            GlobalVars.Instance.TutorialSpeedMilestones.Add(jsonNode["TutorialSpeedMilestones"][m].AsInt);
        }


        GlobalVars.Instance.CodeList = new List<GlobalVars.Codes>();
        // Only code and tries are copied from each entry; id is not read. The defaults produce
        // three codes, each worth 5 tries.
        JSONArray myArray = jsonNode["Codes"] as JSONArray;

        for (int index = 0; index < myArray.Count; index++)
        {
            GlobalVars.Codes theCode = new GlobalVars.Codes();
            
            theCode.code = myArray[index]["code"];
            theCode.tries = myArray[index]["tries"].AsInt;
            GlobalVars.Instance.CodeList.Add(theCode);
        }


        


        Debug.Log("DataFile parseJSON end");

        // The finished state is written only when the state is not ServerError, which leaves an
        // error in place for Update to route to the error menu.
        if (GlobalVars.Instance.IsLoading != GlobalVars.LoadingState.ServerError)
        {
            GlobalVars.Instance.IsLoading = GlobalVars.LoadingState.LoadingDataFinished;
        }
    }


    /// <summary>
    /// Each ResultsBanners element supplies its own coroutine and receives its index. The
    /// coroutines run on this persistent object, so scene loads do not stop them.
    /// </summary>
    public void GetBannersFromServer()
    {
        for (int i = 0; i < GlobalVars.Instance.ResultsBanners.Count; i++)
        {

            StartCoroutine(GlobalVars.Instance.ResultsBanners[i].GetBannerImageFromServerAndSave(i));

        }
    }

    /// <summary>
    /// Starts one download per BannerList entry. Index i ties banner i to serverImages[i]. The
    /// downloads run concurrently and can finish in any order.
    /// </summary>
    public void SetBanners()
    {
        for (int i = 0; i < GlobalVars.Instance.BannerList.Count; i++)
        {
            StartCoroutine(LoadImageData(i, GlobalVars.Instance.BannerList[i].imageURL));
        }
    }


    public IEnumerator LoadImageData(int adNum, string url)
    {

            Debug.Log("Banner LoadImageData " + adNum +" start");
            WWW www = new WWW(url);

            yield return www;
            Debug.Log("Banner LoadImageData yield return");

            // A null or empty error means success. The sprite then covers the whole downloaded
            // texture, with its pivot at (0, 0), the bottom-left corner.
            if (string.IsNullOrEmpty(www.error))  //if success
        {
            
            //assigns the downloaded image as sprite of holder
            GlobalVars.Instance.serverImages[adNum].sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
            Debug.Log("Banner Load " + url);
        }
            else
            {
                Debug.Log("Banner Load Null " +url);

        }
            // The count goes up on both success and failure, so LoadScreenController's wait for
            // bannersLoaded to equal BannersToShow ends even when an image fails.
            GlobalVars.Instance.bannersLoaded++;
            www.Dispose();
            www = null;
    }
}
