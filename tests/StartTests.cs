/*
 * Starts the game with no data server, or against a DataServer that serves an admin file, a
 * game-data file and one banner image, and checks where loading ends. Outcomes covered are
 * built-in data with a server error, served data applied to the menu, banners and store, missing
 * keys read as defaults, the forced-update screen, maintenance, the error screen, and a second
 * start that reloads the saved player.
 */
using System.Linq;
using TalroDor.UI;
using UnityEngine;
using Xunit;

/// <summary>The start: the load screen, its data, and the screens it ends on.</summary>
public class StartTests : GameTest
{
    /// <summary>An admin file with two banners whose images the same server serves.</summary>
    public static string Admin(string url, string version = "1110011", string maintenance = "off")
    {
        // Two banners are listed, but only banner.png is given content by Server, so the second
        // image is not served.
        return @"{ ""AdminFileVersion"": ""2"", ""Features"": [ { ""ServerMaintenance"": """ + maintenance + @""", ""Sales"": ""on"",
            ""ForcedUpdate"": [ { ""Flag"": ""on"", ""Data"": """ + version + @""" } ],
            ""Ads"": [ { ""Flag"": ""on"", ""BannersToShow"": ""2"", ""Banners"": [
                { ""id"": ""1"", ""bannerurl"": ""https://games.example/one"", ""bannerTVurl"": ""https://tv.example/one"", ""imageurl"": """ + url + @"banner.png"" },
                { ""id"": ""2"", ""bannerurl"": ""https://games.example/two"", ""bannerTVurl"": ""https://tv.example/two"", ""imageurl"": """ + url + @"missing.png"" } ] } ] } ] }";
    }

    /// <summary>
    /// Every value is a string; the tests read startingLives 3, LivesPerAd 4, PlaysPerAd 2, the
    /// extreme speeds and one code worth 9 tries.
    /// </summary>
    public const string Data = @"{ ""googleAnalyticsDebug"": ""off"", ""startingLives"": ""3"", ""freeLives"": ""7"", ""LivesVersion"": ""4"",
        ""UnlockSku"": ""served.unlock"", ""RegularPriceSku"": ""served.regular"", ""PriceUnlock"": ""$2.99"", ""PriceTries"": ""$0.49"",
        ""SaleOn"": ""0"", ""PlaysPerAd"": ""2"", ""LivesPerAd"": ""4"", ""NotificationsDay1"": ""2"", ""NotificationsDay2"": ""4"",
        ""Speeds"": [ ""0.3"" ], ""ExtremeSpeeds"": [ ""0.2"", ""0.1"" ], ""SpeedMilestones"": [ ""0"" ], ""ExtremeSpeedMilestones"": [ ""0"" ],
        ""TutorialSpeedMilestones"": [ ""5"" ], ""Codes"": [ { ""id"": ""1"", ""code"": ""served"", ""tries"": ""9"" } ] }";

    /// <summary>A PNG's signature and header, which give its size.</summary>
    public static byte[] Png(int width, int height)
    {
        // Only 33 bytes, enough to give the image's size; the rest stays zero.
        var png = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
        // The low 16 bits of each size go big-endian into the last two bytes of the width and
        // height fields, so 300 becomes 1 and 44, and sizes above 65535 wrap.
        png[18] = (byte)(width >> 8); png[19] = (byte)width;
        png[22] = (byte)(height >> 8); png[23] = (byte)height;
        return png;
    }

    public static DataServer Server(string version = "1110011", string maintenance = "off", string data = Data)
    {
        var server = new DataServer();
        // The admin file is built from server.Url, so the banner image URLs point back at this
        // same server.
        server["release/switchyadmin.txt"] = Admin(server.Url, version, maintenance);
        server["release/gamedata04202018.txt"] = data;
        server.Files["/banner.png"] = Png(300, 50);
        return server;
    }

    [Fact]
    public void WithoutDataServerMenuOpensOnBuiltInData()
    {
        // With no server, loading still reaches the menus with ServerError set: ten tries, three
        // built-in banners, banner buttons hidden, the store initialized and the first run saved.
        Start();

        Assert.NotNull(Menu);
        Assert.Equal(GlobalVars.LoadingState.StartMenus, Vars.IsLoading);
        Assert.True(Vars.ServerError);
        Assert.Equal(10, Vars.Lives);
        Assert.Equal("TRIES\n10", Menu.TriesText.text);
        Assert.Equal(3, Vars.BannerList.Count);
        Assert.False(Menu.MoreGamesButton.gameObject.activeSelf);
        Assert.False(Menu.ResultsBannerButton.gameObject.activeSelf);
        Assert.False(Menu.MainBannerButton.activeSelf);
        Assert.True(BraneDexIAPStore.Instance.IsInitialized());
        Assert.Equal(1, PlayerPrefs.GetInt("savedFirstRun"));
        Assert.Contains("TriesText: TRIES / 10", Session.Report);
    }

    [Fact]
    public void DataServerFilesAreUsed()
    {
        // The server is disposed right after Start, so everything must be fetched during Start.
        using (var server = Server())
        {
            Start(server.Url);
        }

        Assert.False(Vars.ServerError);
        Assert.Equal(3, Vars.Lives);
        Assert.Equal(2, Vars.ADMINFILEVERSION);
        Assert.Equal("https://games.example/two", Vars.BannerList[1].bannerURL);
        // The served image is 300 pixels wide, and the unserved one leaves a null sprite.
        Assert.Equal(300, Vars.serverImages[0].sprite.texture.width);
        Assert.Null(Vars.serverImages[1].sprite);
        Assert.Equal(new[] { "served.unlock", "served.regular" }, Vars.GoogleSkus.Take(2));
        Assert.Equal(new[] { 0.2f, 0.1f }, Vars.ExtremeSpeeds);
        Assert.Equal("BUY\n$2.99", Menu.BuyButtonText.text);
        var banners = BannerController.Instance;
        Assert.Same(Vars.serverImages[0].sprite, banners.BannerImages[0].sprite);
        // With BannersToShow 2, banner button 1 is active and button 2 is not.
        Assert.True(banners.BannerButtons[1].activeSelf);
        Assert.False(banners.BannerButtons[2].activeSelf);
        Assert.True(Menu.MoreGamesButton.gameObject.activeSelf);
    }

    [Fact]
    public void MissingGameDataKeysReadAsZero()
    {
        // PlaysPerAd and googleAnalyticsDebug are cut from the served data.
        using (var server = Server(data: Data.Replace(@"""PlaysPerAd"": ""2"",", "").Replace(@"""googleAnalyticsDebug"": ""off"",", "")))
        {
            Start(server.Url);
        }

        // Absent keys read as 0 or null, ExtremeSaleOn was never served at all, and the keys still
        // present load as usual.
        Assert.Equal(0, Vars.PlaysPerAd);
        Assert.Equal(0, Vars.ExtremeSaleOn);
        Assert.Null(Vars.GADEBUG);
        Assert.Equal(4, Vars.LivesPerAd);
        Assert.Equal("served", Vars.CodeList.Single().code);
        Assert.Equal(9, Vars.CodeList.Single().tries);
    }

    [Fact]
    public void NewerVersionOpensUpdateScreenAndItsStorePage()
    {
        // Version 1110013 forces an update, while the default 1110011 does not.
        using (var server = Server(version: "1110013"))
        {
            Start(server.Url);
        }

        // The menu is never created; the load screen shows its version menu instead.
        Assert.Null(Menu);
        Assert.True(Session.Find<LoadScreenController>().VersionMenu.activeSelf);
        Assert.Contains(Session.Find<GoogleAnalyticsV4>().screens, s => s.GetScreenName() == "Version Check");

        Run("GotoVersionStore");

        Assert.Equal(Vars.gameURL, Application.lastURL);
    }

    [Fact]
    public void MaintenanceKeepsTheLoadScreen()
    {
        // Maintenance wins over the forced update: the version menu stays hidden.
        using (var server = Server(version: "1110013", maintenance: "on"))
        {
            Start(server.Url);
        }

        Assert.Null(Menu);
        Assert.False(Session.Find<LoadScreenController>().VersionMenu.activeSelf);
        Assert.Contains(Session.Find<GoogleAnalyticsV4>().screens, s => s.GetScreenName() == "Maintenance");
    }

    [Fact]
    public void ErrorScreenQuits()
    {
        using (var server = Server(version: "1110013"))
        {
            Start(server.Url);
        }

        // The error check shows ErrorMenu and sets the NetworkError state; its button quits the
        // session.
        Assert.Equal("shown: ErrorMenu\n", Session.Run("GotoErrorCheck"));
        Assert.Equal(GlobalVars.LoadingState.NetworkError, Vars.IsLoading);
        Session.Run("OnClickErrorButton");
        Assert.True(Session.Quit);
    }

    [Fact]
    public void SecondStartLoadsTheSavedPlayer()
    {
        // The first session saves coins, the sound toggle, one play and the player.
        Start();
        Vars.TotalCoins = 40;
        Run("OnSoundClicked", "OnClickPlay");
        string player = Vars.UserGUID;

        Start();

        // The second start reloads these: 40 coins, 9 tries, the same guid, two launches, one play
        // and the sound mark still shown.
        Assert.Equal(40, Vars.TotalCoins);

        Assert.Equal(9, Vars.Lives);
        Assert.Equal(player, Vars.UserGUID);
        Assert.Equal(2, Vars.TotalLaunches);
        Assert.Equal(1, Vars.TotalPlays);
        Assert.Equal("TRIES\n9", Menu.TriesText.text);
        Assert.True(Menu.SoundX.activeSelf);
    }
}
