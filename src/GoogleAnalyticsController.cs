/*
 * Static report methods build GoogleReport records and push them onto one of three static queues:
 * events, screens or transactions. Some of these methods also send an Adjust event straight away.
 * One instance persists across scene loads and drains the queues in Update, taking at most one
 * record from each queue per frame. It turns each record into a Google Analytics hit with custom
 * dimensions 1–4: user GUID, send-time UTC milliseconds, device label and total launches. Because
 * the queues are static, reports made before the instance exists, or while sending is paused, wait
 * in the queue until Update can send them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.adjust.sdk;
using TalroDor.ShapeSwipe;

public class GoogleAnalyticsController: MonoBehaviour
{
	/// <summary>
	/// Filled by reportEvent with all four fields set. Update removes one item per frame, and only
	/// while GoogleAnalytics is assigned and GADEBUG is not "on".
	/// </summary>
	public static Queue<GoogleReport> GoogleReports = new Queue<GoogleReport>();
	/// <summary>
	/// Filled by reportScreen, which sets only Category (the screen name). Action and Label stay
	/// null and Value stays 0.
	/// </summary>
	public static Queue<GoogleReport> GoogleScreens = new Queue<GoogleReport>();
	/// <summary>
	/// Category holds the transaction ID, Action the affiliation, and Label the price text that
	/// Update parses back into a double.
	/// </summary>
	public static Queue<GoogleReport> GoogleTransactions = new Queue<GoogleReport>();

	/// <summary>
	/// While this is null, Update sends nothing, so all three queues only grow.
	/// </summary>
	public GoogleAnalyticsV4 GoogleAnalytics;

	#region Adjust Event Tokens
	/// <summary>
	/// Each token is passed to a new AdjustEvent by its report method and tracked immediately,
	/// bypassing the queues.
	/// </summary>
	static string ADJUSTLAUNCHAPP = "ADJUST_LAUNCH_APP_TOKEN";
	static string ADJUSTBUYUNLOCK = "ADJUST_BUY_UNLOCK_TOKEN";
	static string ADJUSTBUYUNLOCKSUCCESS = "ADJUST_BUY_UNLOCK_SUCCESS_TOKEN";
	static string ADJUSTINTERSTITIALADSTARTED = "ADJUST_INTERSTITIAL_AD_STARTED_TOKEN";
	static string ADJUSTINTERSTITIALADCOMPLETE = "ADJUST_INTERSTITIAL_AD_COMPLETE_TOKEN";
	static string ADJUSTMAINBANNER = "ADJUST_MAIN_BANNER_TOKEN";
	static string ADJUSTTHANKSBANNER = "ADJUST_THANKS_BANNER_TOKEN";
	static string ADJUSTTHANKSFORPLAYINGSCREEN = "ADJUST_THANKS_FOR_PLAYING_SCREEN_TOKEN";
	static string ADJUSTMOREGAMESBANNER = "ADJUST_MORE_GAMES_BANNER_TOKEN";
	static string ADJUSTMOREGAMESSCREEN = "ADJUST_MORE_GAMES_SCREEN_TOKEN";
	static string ADJUSTRESULTSBANNER = "ADJUST_RESULTS_BANNER_TOKEN";
	#endregion

	/// <summary>
	/// One record shape serves all three hit kinds. What each field means depends on which queue
	/// holds it.
	/// </summary>
	public class GoogleReport
	{
		public string Category;
		public string Action;
		public string Label;
		public int Value;
	}

	/// <summary>
	/// Returns GlobalVars' UserGUID unchanged, with no other branch. Every hit uses it as custom
	/// dimension 1.
	/// </summary>
	string GetGUIDOrDebug()
	{
		return GlobalVars.Instance.UserGUID;
	}

	/// <summary>
	/// Static, so it survives across instances and scenes. It is never reset, so only the first
	/// Awake ever sees false.
	/// </summary>
	static bool created = false;
	/// <summary>
	/// The first instance to wake makes its GameObject persistent. Any later instance, such as one
	/// placed in a reloaded scene, destroys its own GameObject, leaving one instance to drain the
	/// queues.
	/// </summary>
	void Awake()
	{
		if(!created)
		{
			DontDestroyOnLoad(this.gameObject);
			created = true;
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	void Update()
	{
		// Returning here leaves queued items untouched, so nothing is dropped while paused.
		if(GoogleAnalytics == null || GlobalVars.Instance.GADEBUG == "on")
			return;

		// Each block handles at most one item per frame. A burst of five events therefore takes
		// five frames to flush, though an event, a screen and a transaction can all go out in the
		// same frame.
		if(GoogleReports.Count > 0)
		{
			GoogleReport report = GoogleReports.Dequeue();
			// Dimension 2 is milliseconds since 1970-01-01 UTC, as a double's string (1.5 s after
			// the epoch gives "1500"). It is taken at send time, so a report that waited in the
			// queue is stamped later than when it was made.
			var builder = new EventHitBuilder().SetEventCategory(report.Category).SetEventAction(report.Action).SetEventLabel(report.Label)
						  .SetEventValue(report.Value).SetCustomDimension(1, GetGUIDOrDebug()).SetCustomDimension(2, DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds.ToString());
			// Dimension 3 is "FireTV" when GlobalVars.FIRETV is set, otherwise "Tablet".
			if(GlobalVars.Instance.FIRETV)
			{
				builder.SetCustomDimension(3, "FireTV");
			}
			else
			{
				builder.SetCustomDimension(3, "Tablet");
			}
			builder.SetCustomDimension(4, GlobalVars.Instance.TotalLaunches.ToString());
			GoogleAnalytics.LogEvent(builder);
			// Reads the dimensions back from the builder by index 1–4 only to build this log line.
			Debug.Log("GoogleAnalytics Event "+builder.GetEventCategory()+" ,Action: "+builder.GetEventAction()+" ,Label: "+builder.GetEventLabel()
								+" ,  GUID: "+builder.GetCustomDimensions()[1]+" Timestamp: "+builder.GetCustomDimensions()[2]+" Device: "+builder.GetCustomDimensions()[3]
								+" Total Launches: "+builder.GetCustomDimensions()[4]);
		}

		if(GoogleScreens.Count > 0)
		{
			GoogleReport report = GoogleScreens.Dequeue();
			// The screen name comes from report.Category. The record's other fields are not read.
			var builder = new AppViewHitBuilder().SetScreenName(report.Category).SetCustomDimension(1, GetGUIDOrDebug()).SetCustomDimension(2, DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds.ToString());
			if(GlobalVars.Instance.FIRETV)
			{
				builder.SetCustomDimension(3, "FireTV");
			}
			else
			{
				builder.SetCustomDimension(3, "Tablet");
			}
			builder.SetCustomDimension(4, GlobalVars.Instance.TotalLaunches.ToString());
			GoogleAnalytics.LogScreen(builder);
			Debug.Log("GoogleAnalytics Screen " + builder.GetScreenName() + " GUID: " + builder.GetCustomDimensions()[1]+" Timestamp: "+builder.GetCustomDimensions()[2]+" Device: "+builder.GetCustomDimensions()[3]
								+ " Total Launches: " + builder.GetCustomDimensions()[4]);
		}

		if(GoogleTransactions.Count > 0)
		{
			GoogleReport report = GoogleTransactions.Dequeue();
			var builder = new TransactionHitBuilder().SetTransactionID(report.Category).SetAffiliation(report.Action).SetRevenue(Convert.ToDouble(report.Label, System.Globalization.CultureInfo.InvariantCulture)).SetTax(0f).SetShipping(0f)
								.SetCurrencyCode("USD").SetCustomDimension(1, GetGUIDOrDebug()).SetCustomDimension(2, DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds.ToString());
			if(GlobalVars.Instance.FIRETV)
			{
				builder.SetCustomDimension(3, "FireTV");
			}
			else
			{
				builder.SetCustomDimension(3, "Tablet");
			}
			builder.SetCustomDimension(4, GlobalVars.Instance.TotalLaunches.ToString());
			GoogleAnalytics.LogTransaction(builder);
			Debug.Log("GoogleAnalytics Transaction "+builder.GetTransactionID()+" ,Affiliation: "+builder.GetAffiliation()+" ,Revenue: "+builder.GetRevenue()
			                        +" ,  GUID: "+builder.GetCustomDimensions()[1]+" Timestamp: "+builder.GetCustomDimensions()[2]+" Device: "+builder.GetCustomDimensions()[3]
			                        +" Total Launches: "+builder.GetCustomDimensions()[4]);
		}
	}

	/// <summary>
	/// Value is fixed at 1.
	/// </summary>
	public static void reportEvent(string category, string action, string label)
	{
		// Only queues the event; the hit is built and sent on a later Update.
		var report = new GoogleReport();
		report.Category = category;
		report.Action = action;
		report.Label = label;
		report.Value = 1;
		GoogleReports.Enqueue(report);
	}
	public static void reportScreen(string screenName)
	{
		// Value and Action are left at their defaults because Update uses only the screen name.
		var report = new GoogleReport();
		report.Category = screenName;
		GoogleScreens.Enqueue(report);
	}
	public static void reportTransaction(string transactionID, string affiliation, string price)
	{
		var report = new GoogleReport();
		string revenue = price.Replace ("$", string.Empty);
		report.Category = transactionID;
		report.Action = affiliation;
		report.Label = revenue;
		// Set to 1 as in reportEvent, but the transaction branch of Update never reads Value.
		report.Value = 1;
		GoogleTransactions.Enqueue(report);
	}

	/// <summary>
	/// Each screen wrapper passes a fixed name to reportScreen. Only the More Games and Thanks For
	/// Playing wrappers also send an Adjust event.
	/// </summary>
	public static void reportMainMenuScreen()
	{
		reportScreen("Home");
	}

	public static void reportSettingsScreen()
	{
		reportScreen("Settings");
	}

	public static void reportHelpScreen()
	{
		reportScreen("Help");
	}

	public static void reportGameplayFreeScreen()
	{
		reportScreen("Gameplay Free");
	}

	public static void reportGameplayUnlockedScreen()
	{
		reportScreen("Gameplay Unlocked");
	}

	public static void reportGameplayExtremeScreen()
	{
		reportScreen("Gameplay Extreme");
	}

	public static void reportVersionScreen()
	{
		reportScreen("Version Check");
	}

	public static void reportMaintenanceScreen()
	{
		reportScreen("Maintenance");
	}

	public static void reportResultsScreen()
	{
		reportScreen("Results");
	}

	public static void reportMoreGamesScreen()
	{
		reportScreen("More Games");

		//Adjust event - More Games Screen
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTMOREGAMESSCREEN);
		// Sent immediately, so Adjust may receive this before the queued screen hit reaches Google
		// Analytics.
		Adjust.trackEvent (adjustEvent);
	}

	public static void reportCodeEntryScreen()
	{
		reportScreen("Code Entry");
	}

	public static void reportOutOfLivesScreen()
	{
		reportScreen("Out Of Lives Unlock");
	}

	public static void reportExtremeUnlockScreen()
	{
		reportScreen("Extreme Unlock");
	}

	public static void reportPromoScreen()
	{
		reportScreen("Promo Unlock");
	}

	public static void reportFreeLivesScreen()
	{
		reportScreen("Free Lives");
	}

	public static void reportThanksForPlayingScreen()
	{
		reportScreen("Thanks For Playing");

		//Adjust event - Thanks For Playing Screen
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTTHANKSFORPLAYINGSCREEN);
		Adjust.trackEvent (adjustEvent);
	}

	#region helper methods
	/// <summary>
	/// These helpers format GlobalVars and Util values into the action and label text of queued
	/// events.
	/// </summary>
	public static string LivesInfo()
	{
		return "Lives: " + GlobalVars.Instance.Lives;
	}

	public static string TotalPlaysInfo()
	{
		return "Total plays: " + GlobalVars.Instance.TotalPlays;
	}

	public static string TotalCoinsInfo()
	{
		// Returns the lives text, so its caller gets "Lives: …".
		return LivesInfo ();
	}

	public static string TotalLaunchesInfo()
	{
		return "Total launches: " + GlobalVars.Instance.TotalLaunches;
	}

	public static string LastScoreInfo()
	{
		return "Last Score: " + Util.GetLastScore();
	}

	public static string BestScoreInfo()
	{
		return "Best Score: " + Util.GetBestScore();
	}

	public static string BestExtremeScoreInfo()
	{
		return "Best Extreme Score: " + Util.GetExtremeBestScore();
	}
	#endregion

	public static void reportPlayButtonEvent()
	{
		// Menu button events use lives as the action and total plays as the label.
		reportEvent("Play", LivesInfo(), TotalPlaysInfo());
	}

	public static void reportReplayButtonEvent()
	{
		reportEvent("Replay", LivesInfo(), TotalPlaysInfo());
	}

	public static void reportHelpButtonEvent()
	{
		reportEvent("Help", LivesInfo(), TotalPlaysInfo());
	}

	public static void reportSettingsButtonEvent()
	{
		reportEvent("Settings", LivesInfo(), TotalPlaysInfo());
	}

	public static void reportMoreGamesButtonEvent()
	{
		reportEvent("More Games", LivesInfo(), TotalPlaysInfo());
	}

	public static void reportCodeEntryButtonEvent()
	{
		reportEvent("Code Entry", LivesInfo(), TotalPlaysInfo());
	}

	public static void reportCodeEntrySuccessEvent(string code)
	{
		reportEvent("Code Entry Success " + code, LivesInfo(), TotalPlaysInfo());
	}

	public static void reportFacebookButtonEvent()
	{
		reportEvent("Facebook", LivesInfo(), TotalPlaysInfo());
	}

	public static void reportBannerButtonEvent(int index, string bannerurl)
	{
		// The index and URL go into the category, so each banner and URL pair appears as its own
		// category.
		reportEvent("More Games Banner " + index + " "+bannerurl, LivesInfo (), TotalPlaysInfo ());

		//Adjust event - More Games Banner
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTMOREGAMESBANNER);
		Adjust.trackEvent (adjustEvent);
	}

	public static void reportLaunchAppEvent()
	{
		// The category embeds DEFAULTVERSIONUMBER, and the label uses total launches rather than
		// total plays.
		reportEvent("Launch App (" + GlobalVars.Instance.DEFAULTVERSIONUMBER.ToString() + ")", LivesInfo (), TotalLaunchesInfo ());

		//Get Google Ad id
		Adjust.getGoogleAdId(delegate(string googleAdId) {
			// The callback runs whenever Adjust supplies the id and only logs it; the id is not
			// stored.
			Debug.Log("Adjust googleadid " + googleAdId);
		});

		//Adjust event - Launch App
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTLAUNCHAPP);
		Adjust.trackEvent (adjustEvent);
	}

	public static void reportGameOver()
	{
		// Extreme mode pairs the last score with the extreme best score; otherwise with the normal
		// best score.
		if(GlobalVars.Instance.ExtremeMode)
			reportEvent("Game Over Extreme", LastScoreInfo(), BestExtremeScoreInfo());
		else
			reportEvent("Game Over", LastScoreInfo(), BestScoreInfo());
		// At zero or fewer lives, a second "Out of Lives" event is queued right after the game
		// over event, so they are sent in that order.
		if(GlobalVars.Instance.Lives <= 0)
		{
			reportOutOfLivesEvent();
		}
	}

	public static void reportOutOfLivesEvent()
	{
		reportEvent("Out of Lives", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyExitXButtonEvent()
	{
		// Shop and purchase events use total plays as the action and total launches as the label.
		reportEvent("Shop Exiting by X", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyExitButtonEvent()
	{
		reportEvent("Shop Exiting by Cancel", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyExtremeExitXButtonEvent()
	{
		reportEvent("Shop Extreme Exiting by X", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyExtremeExitButtonEvent()
	{
		reportEvent("Shop Extreme Exiting by Cancel", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyUnlockSuccessEvent()
	{
		reportEvent("Buy Unlocked Success", TotalPlaysInfo(), TotalLaunchesInfo());

		//Adjust event - Buy Unlock Success
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTBUYUNLOCKSUCCESS);
		Adjust.trackEvent (adjustEvent);
	}

	public static void reportBuyUnlockErrorEvent()
	{
		reportEvent("Buy Unlock Failed", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyExtremeErrorEvent()
	{
		reportEvent("Buy Extreme Failed", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyExtremeSuccessEvent()
	{
		reportEvent("Buy Extreme Success", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyTriesSuccessEvent()
	{
		reportEvent("Buy Tries Success", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyUnlockEvent(string coinsku)
	{
		reportEvent("Buy Unlock Started " + coinsku, TotalPlaysInfo(), TotalLaunchesInfo());

		//Adjust event - Buy Unlock Started
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTBUYUNLOCK);
		Adjust.trackEvent (adjustEvent);
	}

	public static void reportBuyTriesEvent(string coinsku)
	{
		reportEvent("Buy Tries Started " + coinsku, TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyUnlockRestoredEvent()
	{
		reportEvent("Unlock Restored", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportBuyExtremeRestoredEvent()
	{
		reportEvent("Extreme Restored", TotalPlaysInfo(), TotalLaunchesInfo());
	}

	public static void reportVersionButtonEvent()
	{
		// The action is DEFAULTVERSIONUMBER, and the label is versionNumber followed by " from
		// Version Screen".
		reportEvent("Version Update", GlobalVars.Instance.DEFAULTVERSIONUMBER.ToString(), GlobalVars.Instance.versionNumber+" from Version Screen");
	}

	public static void reportResultsBannerEvent(string url)
	{
		reportEvent("Results Banner Selected: "+url, LivesInfo(), TotalPlaysInfo());

		//Adjust event - Results Banner
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTRESULTSBANNER);
		Adjust.trackEvent (adjustEvent);
	}

	public static void reportThanksBannerEvent(int index, string url)
	{
		reportEvent("Thanks Banner " + index + "Selected: "+url, LivesInfo(), TotalPlaysInfo());

		//Adjust event - Thanks Banner
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTTHANKSBANNER);
		Adjust.trackEvent (adjustEvent);
	}

	public static void reportMainBannerEvent(string url)
	{
		reportEvent("Main Banner Selected: "+url, LivesInfo(), TotalPlaysInfo());

		//Adjust event - Main Banner
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTMAINBANNER);
		Adjust.trackEvent (adjustEvent);
	}

	/// <summary>
	/// Holds the last language clicked. It starts empty, so the first non-empty selection always
	/// reports.
	/// </summary>
	static string prevLanguage = string.Empty;
	public static void reportLanguageClickEvent(string language)
	{
		// Repeated clicks on the same language queue nothing, and prevLanguage is updated either
		// way.
		if(language != prevLanguage)
		{
			reportEvent("Language Selected: "+language, LivesInfo(), TotalPlaysInfo());
		}
		prevLanguage = language;
	}

	public static void reportSoundToggleEvent(bool soundon)
	{
		// The bool is concatenated as "True" or "False".
		reportEvent("Sound Toggle: " + soundon, LivesInfo(), TotalPlaysInfo());
	}

	public static void reportInterstitialAdStarted()
	{
		// Like the other ad and banner methods, this both queues a Google Analytics event and
		// tracks an Adjust event at once.
		reportEvent("Interstitial Ad Started", LivesInfo(), TotalPlaysInfo());

		//Adjust event - Interstitial Ad Started
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTINTERSTITIALADSTARTED);
		Adjust.trackEvent (adjustEvent);
	}

	public static void reportInterstitialAdComplete()
	{
		reportEvent("Interstitial Ad Complete", LivesInfo(), TotalPlaysInfo());

		//Adjust event - Interstitial Ad Complete
		AdjustEvent adjustEvent = new AdjustEvent (ADJUSTINTERSTITIALADCOMPLETE);
		Adjust.trackEvent (adjustEvent);
	}
}
