/*
 * Drives the main menu by the names of its click handlers, through Run and Session.Run, and then
 * checks the shared Vars, PlayerPrefs, menu texts, ad counters and analytics records. Every test
 * begins with Start(); a few first seed PlayerPrefs through Saved. Session.Run returns the screens
 * a handler showed or hid as "shown: X" and "hidden: X" lines, which several tests match directly.
 * EndGame replays the end of a round so that the results path can be tested without playing.
 */
using System;
using System.Linq;
using EasyMobile;
using TalroDor.ShapeSwipe;
using TalroDor.UI;
using UnityEngine;
using Xunit;
using static TalroDor.UI.UIController;

/// <summary>The main menu's jobs, clicked as the example clicks them.</summary>
public class MenuTests : GameTest
{
    /// <summary>What the game does when a round ends: it keeps the scores, asks for the results and enables the menu again.</summary>
    private void EndGame(int last, int best, string bestKey = "BestScore")
    {
        // The last score, and the best score under bestKey, are written before the menu is
        // re-enabled so that the results can show them; extreme rounds pass "ExtremeBestScore" as
        // the key.
        PlayerPrefs.SetInt("LastScore", last);
        PlayerPrefs.SetInt(bestKey, best);
        Util.ShowResults = true;
        // Turning the menu off and then on makes its enable path run even when it is already
        // active, because SetActive(true) on an active object does nothing.
        Menu.gameObject.SetActive(false);
        Menu.gameObject.SetActive(true);
        // Settling lets the menu finish its transitions, so the assertions see the screen it ends
        // on.
        Session.Settle();
    }

    [Fact]
    public void PlayingSpendsTriesThenAnAdGivesMore()
    {
        Start();
        int menuOut = 0;
        Menu.OnUIAnimOutEnd.AddListener(() => menuOut++);

        Run("OnClickPlay");

        // The default start grants ten tries, so one play leaves nine; the play also starts music
        // track 0 and slides the menu out exactly once.
        Assert.Equal(9, Vars.Lives);
        Assert.True(AudioManager.Instance.IsMusicPlaying(0));
        Assert.Equal(1, menuOut);
        // The start button is expected to end four screen widths to the left.
        Assert.Equal(-4 * Screen.width, Menu.StartButton.transform.localPosition.x);
        // Nine more plays spend the rest: 9 − 9 = 0.
        Run(Enumerable.Repeat("OnClickPlay", 9).ToArray());
        Assert.Equal(0, Vars.Lives);

        // At zero tries, Play opens the Unlock screen instead of a round, and the first line of
        // the report names that screen.
        Assert.StartsWith("shown: Unlock\n", Session.Run("OnClickPlay"));
        Assert.Equal("Watch an Ad for 15 more tries", Menu.WatchAdText.text);

        // The ad sets tries from 0 to 15 and swaps Unlock for Thanks.
        Run("OnClickWatchAd");
        Assert.Equal(15, Vars.Lives);
        Assert.Equal("TRIES\n15", Menu.TriesText.text);
        Assert.True(Shown(ScreenType.Thanks));
        Assert.False(Shown(ScreenType.Unlock));

        // Closing Thanks steps the banner index by one, modulo BannersToShow, so with two banners
        // index 1 wraps to 0.
        int banner = Vars.thisAd;
        Run("OnClickThanksClose");
        Assert.False(Shown(ScreenType.Thanks));
        Assert.Equal((banner + 1) % Vars.BannersToShow, Vars.thisAd);
    }

    [Fact]
    public void OutOfTriesScreenFollowsSaleAndAdReadiness()
    {
        Start();
        Vars.Lives = 0;
        // With no ad ready, the Unlock text says so and Watch Ad leaves tries at zero.
        Advertising.RemoveAds();

        Run("OnClickPlay");
        Assert.Equal("Ad Currently Not Available\nPlease Try Again Later", Menu.WatchAdText.text);
        Run("OnClickWatchAd");
        Assert.Equal(0, Vars.Lives);

        // Both screens are closed so that the next Play starts from the bare menu.
        Run("OnClickUnlockClose", "OnClickThanksClose");
        // While a sale is on, a player with no tries is sent to Promo instead of Unlock.
        Vars.SaleOn = 1;
        Run("OnClickPlay");
        Assert.True(Shown(ScreenType.Promo));
        Assert.False(Shown(ScreenType.Unlock));
    }

    [Fact]
    public void ExtremePlaysOnlyWhenUnlocked()
    {
        Start();

        // While extreme is locked, the button opens an unlock screen, the promo variant once
        // ExtremeSaleOn is 1, and counts no play.
        Run("OnClickExtreme");
        Assert.True(Shown(ScreenType.ExtremeUnlock));
        Vars.ExtremeSaleOn = 1;
        Run("OnClickExtreme");
        Assert.True(Shown(ScreenType.ExtremePromoUnlock));
        Assert.Equal(0, Vars.TotalPlays);

        // Once unlocked, extreme counts one play and switches to music track 1 and a black camera
        // background, but it does not spend a try, so tries stay at ten.
        Vars.extremeUnlocked = 1;
        Run("OnClickExtreme");
        Assert.True(Vars.ExtremeMode);
        Assert.True(AudioManager.Instance.IsMusicPlaying(1));
        Assert.Equal(Color.black, Session.Find<Camera>().backgroundColor);
        Assert.Equal(1, Vars.TotalPlays);
        Assert.Equal(10, Vars.Lives);
    }

    [Fact]
    public void ResultsShowTheScoresAndAnInterstitialEveryFewPlays()
    {
        Start();
        // Five plays reach the built-in plays-per-ad count, so the results bring one interstitial
        // and reset AdCounter to 0.
        Run(Enumerable.Repeat("OnClickPlay", 5).ToArray());
        int banner = Vars.thisAd;

        // Last equals best, so the new-best marker shows.
        EndGame(12, 12);

        Assert.True(Shown(ScreenType.Results));
        Assert.Equal("Score: 12", Menu.ScoreText.text);
        Assert.Equal("Best: 12", Menu.BestText.text);
        Assert.True(Menu.NewScoreText.activeSelf);
        // The banner index moves on, and ShowResults is cleared so that a later re-enable does not
        // reopen the results.
        Assert.NotEqual(banner, Vars.thisAd);
        Assert.Equal(1, Advertising.shown);
        Assert.Equal(0, Vars.AdCounter);
        Assert.False(Vars.AdPlaying);
        Assert.False(Util.ShowResults);

        Run("OnClickResultsClose");
        Assert.False(Shown(ScreenType.Results));
    }

    [Fact]
    public void ResultsMarkOnlyANewBestAndWaitForEnoughPlaysBeforeAnAd()
    {
        Start();
        Run("OnClickPlay");

        // Score 3 is under best 12, so there is no marker, and one play is below the ad threshold.
        EndGame(3, 12);
        Assert.Equal("Best: 12", Menu.BestText.text);
        Assert.False(Menu.NewScoreText.activeSelf);
        Assert.Equal(0, Advertising.shown);

        // Extreme rounds use their own best key and report the best in the label of the "Game Over
        // Extreme" event.
        Vars.ExtremeMode = true;
        EndGame(20, 20, "ExtremeBestScore");
        Assert.Equal("Best: 20", Menu.BestText.text);
        Assert.True(Menu.NewScoreText.activeSelf);
        Assert.Equal("Best Extreme Score: 20", Session.Find<GoogleAnalyticsV4>().events.Last(e => e.GetEventCategory() == "Game Over Extreme").GetEventLabel());

        // Even with AdCounter at the threshold, bought ads stop the interstitial.
        Vars.AdCounter = Vars.PlaysPerAd;
        Vars.adsUnlocked = 1;
        EndGame(3, 12);
        Assert.Equal(0, Advertising.shown);
        // A reward ad at the results adds LivesPerAd to the nine tries left from the one play, and
        // then clears RewardAd.
        Vars.adsUnlocked = 0;
        Vars.RewardAd = true;
        EndGame(3, 12);
        Assert.Equal(1, Advertising.shown);
        Assert.Equal(9 + Vars.LivesPerAd, Vars.Lives);
        Assert.False(Vars.RewardAd);
    }

    [Fact]
    public void PlayAgainFromResultsSpendsATry()
    {
        Start();
        Run("OnClickPlay");
        EndGame(3, 12);

        // Replay spends a second try (10, then 9 after the first play, now 8) and reports
        // "Replay".
        Run("OnClickResultsPlay");

        Assert.False(Shown(ScreenType.Results));
        Assert.Equal(8, Vars.Lives);
        Assert.Contains(Session.Find<GoogleAnalyticsV4>().events, e => e.GetEventCategory() == "Replay");
    }

    [Fact]
    public void DailyFreeTriesOpenOnTheNextDayWithoutTries()
    {
        Saved(() =>
        {
            // Seeds a returning player on lives version 2 with no tries whose last day was
            // yesterday, which meets every free-tries condition.
            PlayerPrefs.SetInt("savedFirstRun", 1);
            PlayerPrefs.SetInt("LivesVersion", 2);
            PlayerPrefs.SetInt("lives", 0);
            PlayerPrefs.SetString("LastDay", DateTime.Today.AddDays(-1).ToString("G"));
        });

        Start();

        // Start offers the free tries by itself: five tries are granted, shown in the text and
        // saved as claimed.
        Assert.True(Shown(ScreenType.FreeLives));
        Assert.Equal("You are out of tries.\n\nBut here is an extra 5 tries on us!", Menu.FreeLivesText.text);
        Assert.Equal(5, Vars.Lives);
        Assert.Equal("TRIES\n5", Menu.TriesText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("FreeLivesClaimed"));
        Run("OnClickFreeLivesClose");
        Assert.False(Shown(ScreenType.FreeLives));
    }

    [Fact]
    public void FreeTriesNeedAnEarlierDayNoClaimNoTriesAndALockedGame()
    {
        Start();
        Vars.Lives = 0;
        // Right after Start, LastDay is today, so nothing is granted even with zero tries.
        Assert.False(Vars.CanGetFreeLives());

        // With the day moved back, each other condition is broken in turn (game unlocked, a try
        // left, already claimed), and each one alone blocks the grant.
        Vars.LastDay = DateTime.Today.AddDays(-1);
        Vars.gameUnlocked = 1;
        Assert.False(Vars.CanGetFreeLives());
        Vars.gameUnlocked = 0;
        Vars.Lives = 1;
        Assert.False(Vars.CanGetFreeLives());
        Vars.Lives = 0;
        Vars.FreeLivesClaimed = 1;
        Assert.False(Vars.CanGetFreeLives());
        Vars.FreeLivesClaimed = 0;

        // When every condition holds, CanGetFreeLives grants the five tries as a side effect of
        // the check.
        Assert.True(Vars.CanGetFreeLives());
        Assert.Equal(5, Vars.Lives);
        // Clearing tries and the claim flag again is not enough, so the grant also leaves another
        // checked condition unmet.
        Vars.Lives = 0;
        Vars.FreeLivesClaimed = 0;
        Assert.False(Vars.CanGetFreeLives());
    }

    [Fact]
    public void SpendingATryCountsPlaysAndLeavesUnlockedPlayersTries()
    {
        Start();
        Vars.Lives = 0;
        // At zero, SubtractLives keeps tries at zero but still counts the play toward ads and
        // total plays.
        Vars.SubtractLives();
        Assert.Equal(0, Vars.Lives);
        Assert.Equal(1, Vars.AdCounter);
        Assert.Equal(1, PlayerPrefs.GetInt("TotalPlays"));

        // An unlocked game keeps its four tries through a normal play and an extreme play;
        // AdCounter reaches 3, and each play reports a screen category by mode.
        Vars.Lives = 4;
        Vars.gameUnlocked = 1;
        Vars.SubtractLives();
        Vars.ExtremeMode = true;
        Vars.SubtractLives();
        Assert.Equal(4, Vars.Lives);
        Assert.Equal(3, Vars.AdCounter);
        Assert.Equal(new[] { "Gameplay Unlocked", "Gameplay Extreme" }, GoogleAnalyticsController.GoogleScreens.Select(r => r.Category).TakeLast(2));
    }

    [Theory]
    [InlineData("OnClickUnlockClose", "Shop Exiting by Cancel")]
    [InlineData("OnClickUnlockXClose", "Shop Exiting by X")]
    public void ClosingTheUnlockScreenThanksThePlayer(string close, string report)
    {
        Start();
        Vars.Lives = 0;
        // Zero tries make Play open Unlock, which the chosen close path then leaves.
        Run("OnClickPlay");

        // Both close paths swap Unlock for Thanks and send the thanks-screen tracking token; they
        // differ only in the analytics category.
        Run(close);

        Assert.False(Shown(ScreenType.Unlock));
        Assert.True(Shown(ScreenType.Thanks));
        Assert.Contains(Session.Find<GoogleAnalyticsV4>().events, e => e.GetEventCategory() == report);
        Assert.Contains(com.adjust.sdk.Adjust.trackedEvents, e => e.eventToken == "ADJUST_THANKS_FOR_PLAYING_SCREEN_TOKEN");
    }

    [Theory]
    [InlineData("OnClickHelp", "OnClickHelpClose", ScreenType.HelpScreen)]
    [InlineData("OnClickMoreGames", "OnClickMoreGamesClose", ScreenType.MoreGames)]
    [InlineData("OnClickSettings", "OnClickSettingsClose", ScreenType.Settings)]
    [InlineData("OnClickCodeEntry", "OnClickCodeEntryClose", ScreenType.CodeEntry)]
    public void ScreensOpenAndClose(string open, string close, ScreenType screen)
    {
        Start();

        // Opening may report further lines after the screen, so only the prefix is checked;
        // closing must report hiding exactly that screen and nothing else.
        Assert.StartsWith("shown: " + screen + "\n", Session.Run(open));
        Assert.Equal("hidden: " + screen + "\n", Session.Run(close));
    }

    [Fact]
    public void CodeEntryFromSettingsClosesSettings()
    {
        Start();
        // Code entry opened from Settings hides Settings and shows a fresh prompt.
        Run("OnClickSettings", "OnClickCodeEntry");

        Assert.False(Shown(ScreenType.Settings));
        Assert.Equal("Enter Code Above\n", Session.Find<CodeEntry>().StatusText.text);
    }

    [Fact]
    public void ACodeAddsItsTriesOnce()
    {
        Start();

        // "type" puts text into the code field; the built-in code gives five tries, so 10 + 5 =
        // 15.
        Run("OnClickCodeEntry", "type branedex", "OKPressed");
        var status = Session.Find<CodeEntry>().StatusText;
        Assert.Equal("Congratulations!\n\nYou have earned\n5\ntries!", status.text);
        Assert.Equal(15, Vars.Lives);
        Assert.Equal("TRIES\n15", Menu.TriesText.text);

        // A fresh Start keeps the redemption, and the code matches regardless of case, so the
        // capitalised entry is refused and tries stay at 15.
        Start();
        Run("OnClickCodeEntry", "type Branedex", "OKPressed");
        Assert.Equal("Code has already been redeemed.\n\nPlease try another code.", Session.Find<CodeEntry>().StatusText.text);
        Assert.Equal(15, Vars.Lives);
    }

    [Theory]
    [InlineData("type nope")]
    [InlineData("type")]
    [InlineData("type    ")]
    public void UnknownEmptyOrBlankCodesAreInvalid(string typed)
    {
        Start();

        // Unknown, empty and blank input all get the same invalid message, and tries stay at the
        // default ten.
        Run("OnClickCodeEntry", typed, "OKPressed");

        Assert.Equal("Code invalid\n\nPlease check the code and try again.", Session.Find<CodeEntry>().StatusText.text);
        Assert.Equal(10, Vars.Lives);
    }

    [Fact]
    public void BannersAndLinksOpenTheirUrls()
    {
        Start();
        var banners = Vars.BannerList;

        // Numbered banner clicks open that banner's URL, while the main and results banners open
        // the banner at the current index.
        Run("OnClickMoreGames", "MoreGamesBannerClick 1");
        Assert.Equal(banners[1].bannerURL, Application.lastURL);
        Run("ThanksBannerClick 2");
        Assert.Equal(banners[2].bannerURL, Application.lastURL);
        Run("MainBannerClick");
        Assert.Equal(banners[Vars.thisAd].bannerURL, Application.lastURL);
        Run("ResultsBannerClick");
        Assert.Equal(banners[Vars.thisAd].bannerURL, Application.lastURL);
        Run("OnClicked");
        Assert.Equal("http://more-games.example/", Application.lastURL);
        Run("OnClickFacebook");
        Assert.Equal("https://www.facebook.com/ExampleGamePage/", Application.lastURL);

        var events = Session.Find<GoogleAnalyticsV4>().events.Select(e => e.GetEventCategory()).ToList();
        Assert.Contains("More Games Banner 1 " + banners[1].bannerURL, events);
        Assert.Contains("Thanks Banner 2Selected: " + banners[2].bannerURL, events);
        Assert.Contains("Facebook", events);
        // Skip(1) drops the launch event tracked at start, leaving the More Games screen event
        // followed by one token per banner click, in click order.
        Assert.Equal(new[] { "ADJUST_MORE_GAMES_SCREEN_TOKEN", "ADJUST_MORE_GAMES_BANNER_TOKEN", "ADJUST_THANKS_BANNER_TOKEN", "ADJUST_MAIN_BANNER_TOKEN", "ADJUST_RESULTS_BANNER_TOKEN" },
            com.adjust.sdk.Adjust.trackedEvents.Skip(1).Select(e => e.eventToken));
    }

    [Fact]
    public void LanguageButtonsSetTheTextsAndTheMarker()
    {
        Start();
        // Each language is clicked in turn; exactly one marker, named after the language, is
        // active, and the cancel button follows Util.CancelText.
        var helpTexts = new[] { "FRENCH", "SPANISH", "GERMAN", "PORT", "ENGLISH" }.Select(language =>
        {
            Run("Language" + language + "Clicked");
            Assert.Equal(language, Util.Language.ToString());
            Assert.Equal(new[] { language + " marker" }, Menu.LanguageMarkers.Where(m => m.activeSelf).Select(m => m.name));
            Assert.Equal(Util.CancelText, Menu.CancelButtonText.text);
            return Menu.HelpText.text;
        }).ToList();

        // Five distinct help texts show that each language has its own; English comes last, so the
        // menu is left in English.
        Assert.Equal(5, helpTexts.Distinct().Count());
        Assert.Equal("Each game uses one try.\nScore as many points as you can\nand beat your best!", helpTexts[4]);
    }

    [Fact]
    public void SoundToggleShowsItsMarkAndSilencesMusic()
    {
        Start();

        // The first toggle mutes and shows the SoundX mark, so a play then loads no clip into
        // music source 0.
        Assert.Equal("shown: SoundX\n", Session.Run("OnSoundClicked"));
        Run("OnClickPlay");
        Assert.Null(AudioManager.Instance.GetMusicSource(0).clip);
        Assert.Equal("hidden: SoundX\n", Session.Run("OnSoundClicked"));
    }

    [Fact]
    public void InGameScorePulsesAndSlides()
    {
        Start();
        var score = Menu.scoreIngame;

        // Setting a score starts a pulse: after one frame the scale is not 1, and after settling
        // it is back to 1 within three decimals.
        UIController.SetScore(5);
        Engine.Frame();
        Assert.Equal("5", score.text);
        Assert.NotEqual(1, score.transform.localScale.x);
        Session.Settle();
        Assert.Equal(1, score.transform.localScale.x, 3);
        // A zero score starts no tween at all.
        UIController.SetScore(0);
        Assert.Equal(0, DG.Tweening.DOTween.TotalPlayingTweens());

        UIController.SetUIBestScore(7);
        UIController.SetUILastScore(3);
        Assert.Equal("Best\n 7", Menu.textBest.text);
        Assert.Equal("Last\n 3", Menu.textLast.text);
        // No play has happened yet, so the tries text still reads ten.
        Assert.Equal("TRIES\n10", Menu.TriesText.text);

        // The run's score is reset as the menu starts sliding out, while the score drops in.
        Menu.OnUIAnimOutStart.AddListener(() => UIController.SetScore(0));
        Run("OnClickPlay");
        // After Play the score sits at y 0; sliding it out settles at twice the screen height.
        Assert.Equal(0, score.transform.localPosition.y);
        UIController.DOAnimOutScore();
        Session.Settle();
        Assert.Equal(Screen.height * 2, score.transform.localPosition.y);
    }
}
