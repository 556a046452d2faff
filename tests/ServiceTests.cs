/*
 * Checks the services behind the game. Analytics sends at most one queued event and one queued
 * screen each frame and can be held back by a debug flag. Language changes are reported only when
 * they change. Reminders are scheduled around the last try, music plays through indexed sources,
 * mouse presses become touch events, and the saved player is reset or clamped on load.
 */
using System;
using System.Globalization;
using System.Linq;
using com.adjust.sdk;
using TalroDor.ShapeSwipe;
using UnityEngine;
using UTNotifications;
using Xunit;

/// <summary>Analytics, notifications, music, touch and the saved player.</summary>
public class ServiceTests : GameTest
{
    [Fact]
    public void AnalyticsSendsAtMostOneOfEachKindAFrame()
    {
        Start();
        var analytics = Session.Find<GoogleAnalyticsV4>();
        // The launch event carries the player's guid, the device kind and "1" in custom dimensions
        // 1, 3 and 4.
        var launch = analytics.events.Single(e => e.GetEventCategory() == "Launch App (1110012)");
        Assert.Equal(new[] { Vars.UserGUID, "Tablet", "1" }, new[] { 1, 3, 4 }.Select(d => launch.GetCustomDimensions()[d]));
        Assert.Contains(analytics.screens, s => s.GetScreenName() == "Home");
        Assert.Contains(Adjust.trackedEvents, e => e.eventToken == "ADJUST_LAUNCH_APP_TOKEN");
        // Counts taken after start, so the growth below comes only from the queued reports.
        int events = analytics.events.Count, screens = analytics.screens.Count;

        GoogleAnalyticsController.reportEvent("First", "a", "b");
        GoogleAnalyticsController.reportEvent("Second", "a", "b");
        GoogleAnalyticsController.reportScreen("Screen");
        GoogleAnalyticsController.reportTransaction("order", "store", "$2.99");
        // A device whose locale writes decimals with a comma.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Engine.Frame();
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        // After one frame only the first event and the screen have gone out; the second event
        // waits for a later frame.
        Assert.Equal(events + 1, analytics.events.Count);
        Assert.Equal("First", analytics.events.Last().GetEventCategory());
        Assert.Equal(screens + 1, analytics.screens.Count);
        var transaction = analytics.transactions.Single();
        // The price string still parses as 2.99 under a culture that writes decimals with a comma,
        // and the transaction carries four custom dimensions.
        Assert.Equal(2.99, transaction.GetRevenue());
        Assert.Equal(4, transaction.GetCustomDimensions().Count);

        // With GADEBUG "on", the queued second event is held back; switching it to "off" releases
        // it on the next frame.
        Vars.GADEBUG = "on";
        Engine.Frame();
        Assert.Equal(events + 1, analytics.events.Count);
        Vars.GADEBUG = "off";
        Engine.Frame();
        Assert.Equal("Second", analytics.events.Last().GetEventCategory());
    }

    [Fact]
    public void LanguageIsReportedOnlyWhenItChanges()
    {
        Start();

        // The repeated French click reports nothing, so two clicks give two reports.
        Run("LanguageENGLISHClicked", "LanguageFRENCHClicked", "LanguageFRENCHClicked");

        var languages = Session.Find<GoogleAnalyticsV4>().events.Select(e => e.GetEventCategory()).Where(c => c.StartsWith("Language Selected: "));
        Assert.Equal(new[] { "Language Selected: ENGLISH", "Language Selected: FRENCH" }, languages);
    }

    [Fact]
    public void TheLastTrySchedulesTheFreeTriesReminderUnlessClaimed()
    {
        Start();
        Assert.True(Manager.Instance.initialized);
        Vars.Lives = 1;

        // Spending the last try schedules reminder 1 with strNotify2 about 24 hours ahead and
        // saves today as LastDay.
        Run("OnClickPlay");

        var reminder = Manager.Instance.scheduled.Single();
        Assert.Equal(1, reminder.id);
        Assert.Equal(NotificationsController.strNotify2, reminder.text);
        Assert.InRange((reminder.triggerAt - DateTime.Now).TotalHours, 23.9, 24);
        Assert.Equal(DateTime.Today, Convert.ToDateTime(PlayerPrefs.GetString("LastDay")));

        // NotifyDays leaves reminders 1 to 4 scheduled, the fourth about six days out.
        NotificationsController.Instance.NotifyDays();
        Assert.Equal(new[] { 1, 2, 3, 4 }, Manager.Instance.scheduled.Select(n => n.id));
        Assert.InRange((Manager.Instance.scheduled[3].triggerAt - DateTime.Now).TotalDays, 5.99, 6);

        // Once free tries are claimed, spending the last try clears every scheduled reminder,
        // including the four above.
        Vars.FreeLivesClaimed = 1;
        Vars.Lives = 1;
        Run("OnClickPlay");
        Assert.Empty(Manager.Instance.scheduled);
    }

    [Fact]
    public void MusicPlaysOneClipAtATime()
    {
        Start();
        var music = AudioManager.Instance;

        music.PlayMusic(1);
        Assert.True(music.IsMusicPlaying(1));
        Assert.False(music.IsMusicPlaying(0));
        Assert.True(music.GetMusicSource(0).loop);
        // Index 7 has no source, so track 1 keeps playing.
        music.PlayMusic(7, false);
        Assert.True(music.IsMusicPlaying(1));

        // Stopping keeps the sources; only index 2 has none.
        music.StopMusic();
        Assert.False(music.IsMusicPlaying(1));
        Assert.NotNull(music.GetMusicSource(1));
        Assert.Null(music.GetMusicSource(2));
    }

    [Fact]
    public void MousePressAndReleaseAreTouches()
    {
        Start();
        string touches = "";
        InputTouch.OnTouchedDown += () => touches += "down ";
        InputTouch.OnTouchedUp += () => touches += "up ";

        // Holding the mouse for two frames gives one down event, and two released frames give one
        // up event.
        Input.mousePressed = true;
        Engine.Frame();
        Engine.Frame();
        Input.mousePressed = false;
        Engine.Frame();
        Engine.Frame();

        Assert.Equal("down up ", touches);
    }

    [Fact]
    public void SavedPlayerIsResetOnANewLivesVersionAndNeverNegative()
    {
        // A saved player from lives version 1, with three tries and the game unlocked.
        Saved(() =>
        {
            PlayerPrefs.SetInt("savedFirstRun", 1);
            PlayerPrefs.SetInt("LivesVersion", 1);
            PlayerPrefs.SetInt("lives", 3);
            PlayerPrefs.SetInt("gameUnlocked", 1);
        });
        Start();
        // The older version resets tries to ten and saves version 2; the unlock is kept, and the
        // saved guid is no longer TEST_GUID.
        Assert.Equal(10, Vars.Lives);
        Assert.Equal(2, PlayerPrefs.GetInt("LivesVersion"));
        Assert.Equal(1, Vars.gameUnlocked);
        Assert.NotEqual("TEST_GUID", PlayerPrefs.GetString("userguid"));

        // Negative saved tries load as 0, and SaveData writes 0 for a negative count.
        Saved(() => PlayerPrefs.SetInt("lives", -4));
        Start();
        Assert.Equal(0, Vars.Lives);
        Vars.Lives = -2;
        Vars.SaveData();
        Assert.Equal(0, PlayerPrefs.GetInt("lives"));
    }
}
