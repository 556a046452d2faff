using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using DG.Tweening;
using TalroDor.ShapeSwipe;
using TalroDor.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The host's part of the game: it builds the load scene, and the menu scene when the load screen
/// asks for it, runs frames, and clicks what is typed. Each object is built inactive, its fields are
/// set, then it is activated, as the engine wakes a scene.
/// </summary>
public class Session
{
    public const string MenuScene = "MainMenu";
    public const int BannerSlots = 4;

    private Dictionary<GameObject, (bool active, string text)> seen = new Dictionary<GameObject, (bool, string)>();
    private string seenPlayer;

    public bool Quit { get; private set; }

    /// <summary>What the start showed.</summary>
    public string Report { get; private set; }

    /// <summary>
    /// A new start of the game: the engine boots, PlayerPrefs are read from prefsFile (by default
    /// beside the program), and dataUrl, when given, is the data server's base URL, ending in "/".
    /// </summary>
    public static Session Start(string dataUrl = null, string prefsFile = null)
    {
        Engine.Boot();
        if (prefsFile != null)
        {
            PlayerPrefs.file = prefsFile;
        }
        var session = new Session();
        Application.quitting += () => session.Quit = true;
        Engine.scenes[MenuScene] = BuildMenuScene;
        BuildLoadScene(dataUrl);
        session.Report = session.Settle();
        return session;
    }

    /// <summary>The first component of type T on a live object, active or not.</summary>
    public static T Find<T>() where T : class
    {
        return Engine.Objects.OrderBy(o => !o.activeSelf).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Runs one typed line, then frames; gives back what changed.</summary>
    public string Run(string line)
    {
        var words = line.Trim().Split(' ', 2);
        try
        {
            if (words[0] == "type")
            {
                Find<InputField>().text = words.Length > 1 ? words[1] : string.Empty;
            }
            else if (words[0] != string.Empty)
            {
                Click(words[0], words.Length > 1 ? new object[] { int.Parse(words[1]) } : new object[0]);
            }
        }
        catch (Exception e)
        {
            return (e is TargetInvocationException ? e.InnerException : e).Message + "\n";
        }
        return Settle();
    }

    /// <summary>
    /// Runs frames until nothing has moved for 30 frames (no coroutine, tween or scene load),
    /// letting downloads come in; gives back the objects shown and hidden, the texts changed, and
    /// the player's tries and music when they changed.
    /// </summary>
    public string Settle()
    {
        var deadline = DateTime.UtcNow.AddSeconds(60);
        for (int quiet = 0; quiet < 30 && !Quit && DateTime.UtcNow < deadline;)
        {
            Engine.Frame();
            quiet = Engine.Busy || DOTween.TotalPlayingTweens() > 0 ? 0 : quiet + 1;
            if (Engine.Busy)
            {
                Thread.Sleep(1);
            }
        }
        // Objects named in brackets are the libraries' own, not the game's.
        var now = Engine.Objects.Where(o => !o.name.StartsWith("[")).ToDictionary(o => o, o => (o.activeSelf, o.GetComponent<Text>()?.text));
        var shown = new List<string>();
        var hidden = new List<string>();
        var report = new StringBuilder();
        foreach (var entry in now)
        {
            seen.TryGetValue(entry.Key, out var before);
            if (entry.Value.activeSelf != before.active)
            {
                (entry.Value.activeSelf ? shown : hidden).Add(entry.Key.name);
            }
            if (entry.Value.text != before.text)
            {
                report.AppendLine(entry.Key.name + ": " + entry.Value.text?.Replace("\n", " / "));
            }
        }
        seen = now;
        var music = AudioManager.Instance?.GetMusicSource(0);
        string player = "tries: " + GlobalVars.Instance?.Lives + ", music: " + (music != null && music.isPlaying ? music.clip.name : "none") + "\n";
        if (player != seenPlayer)
        {
            report.Append(seenPlayer = player);
        }
        return (shown.Count > 0 ? "shown: " + string.Join(", ", shown) + "\n" : "")
            + (hidden.Count > 0 ? "hidden: " + string.Join(", ", hidden) + "\n" : "")
            + report;
    }

    /// <summary>Calls a public method of the game's own on the first live component that has it.</summary>
    private static void Click(string method, object[] args)
    {
        var types = args.Select(a => a.GetType()).ToArray();
        foreach (var component in Engine.Objects.OrderBy(o => !o.activeSelf).SelectMany(o => o.GetComponents<MonoBehaviour>()))
        {
            var found = component.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, types, null);
            if (found != null)
            {
                found.Invoke(component, args);
                return;
            }
        }
        throw new ArgumentException("No live component has a public " + method + "(" + string.Join(", ", types.Select(t => t.Name)) + ")");
    }

    private static void BuildLoadScene(string dataUrl)
    {
        var globals = Script<GlobalVars>("GlobalVars");
        globals.serverImages = Enumerable.Range(0, BannerSlots).Select(i => globals.gameObject.AddComponent<Image>()).ToList();
        if (dataUrl != null)
        {
            globals.datafilebaseurl = dataUrl;
        }
        var server = Script<ServerController>("ServerController");
        var load = Script<LoadScreenController>("LoadScreenController");
        load.duration = 1f;
        load.nextScene = MenuScene;
        load.serverController = server;
        load.VersionButton = Add<Button>("VersionMenu", false);
        load.VersionMenu = load.VersionButton.gameObject;
        load.ErrorButton = Add<Button>("ErrorMenu", false);
        load.ErrorMenu = load.ErrorButton.gameObject;
        load.LoadingLandscape = Add<Image>("LoadingLandscape", false).gameObject;
        load.LoadingPortrait = Add<Image>("LoadingPortrait", false).gameObject;
        var store = Script<BraneDexIAPStore>("BraneDexIAPStore");
        var notifications = Script<NotificationsController>("NotificationsController");
        var analytics = Script<GoogleAnalyticsController>("GoogleAnalyticsController");
        analytics.GoogleAnalytics = analytics.gameObject.AddComponent<GoogleAnalyticsV4>();
        var audio = Script<AudioManager>("AudioManager");
        audio.Music = new[] { new AudioClip { name = "Game music" }, new AudioClip { name = "Extreme music" } };
        foreach (Component script in new Component[] { globals, server, load, store, notifications, analytics, audio })
        {
            script.gameObject.SetActive(true);
        }
    }

    private static void BuildMenuScene()
    {
        Add<Camera>("Main Camera");
        var banners = Script<BannerController>("BannerController");
        var ui = Script<UIController>("UIController");
        ui.Screens = Enum.GetNames(typeof(UIController.ScreenType)).Select(name => Add<Image>(name, false).gameObject).ToList();
        ui.LanguageMarkers = Enum.GetNames(typeof(Util.LanguageType)).Select(name => Add<Image>(name + " marker", false).gameObject).ToList();
        ui.MainBannerImage = banners.MainBanner = Add<Image>("MainBannerButton", false);
        ui.MainBannerButton = banners.MainBannerButton = ui.MainBannerImage.gameObject;
        ui.ResultsBannerImage = banners.ResultsBanner = Add<Image>("ResultsBannerButton");
        ui.ResultsBannerButton = ui.ResultsBannerImage.gameObject.AddComponent<Button>();
        banners.BannerImages = Enumerable.Range(1, BannerSlots).Select(i => Add<Image>("MoreGamesBanner" + i, false)).ToList();
        banners.BannerButtons = banners.BannerImages.Select(image => image.gameObject).ToList();
        banners.ThanksBannerImages = Enumerable.Range(1, BannerSlots).Select(i => Add<Image>("ThanksBanner" + i, false)).ToList();
        banners.ThanksBannerButtons = banners.ThanksBannerImages.Select(image => image.gameObject).ToList();
        foreach (var field in typeof(UIController).GetFields())
        {
            if (field.GetValue(ui) == null)
            {
                field.SetValue(ui, Part(field.FieldType, field.Name));
            }
        }
        foreach (var part in new Component[] { ui.ExtremeButton, ui.textExtremeBest, ui.SoundX.transform, ui.NewScoreText.transform })
        {
            part.gameObject.SetActive(false);
        }
        var layout = new GameObject("MenuLayout");
        ui.layoutGroupToDesactivateAtStart = new[] { layout.AddComponent<LayoutGroup>() };
        ui.contentSizeFitterToDesactivateAtStart = new[] { layout.AddComponent<ContentSizeFitter>() };
        ui.layoutElementToDesactivate = new[] { layout.AddComponent<LayoutElement>() };
        var title = new GameObject("Title");
        title.AddComponent<CanvasGroup>();
        ui.toAnimateFromTop = new[] { (RectTransform)title.transform, ui.TriesText.rectTransform };
        ui.toAnimateHorizontaly = new[] { (RectTransform)ui.StartButton.transform, (RectTransform)ui.FacebookButton.transform };

        var codeEntry = ui.Screens[(int)UIController.ScreenType.CodeEntry].AddComponent<CodeEntry>();
        codeEntry.CodeField = Add<InputField>("CodeField");
        codeEntry.OKbutton = Add<Button>("OKbutton");
        codeEntry.StatusText = Add<Text>("StatusText");
        codeEntry.TriesText = ui.TriesText;

        foreach (Component script in new Component[] { banners, ui, Script<InputTouch>("InputTouch"), Script<OpenMoreGames>("OpenMoreGames") })
        {
            script.gameObject.SetActive(true);
        }
    }

    /// <summary>A part of the menu for a field left empty: an object named after it, or a new event.</summary>
    private static object Part(Type type, string name)
    {
        if (type == typeof(GameObject)) return new GameObject(name);
        if (type == typeof(Text)) return Add<Text>(name);
        if (type == typeof(Button)) return Add<Button>(name);
        if (type == typeof(Image)) return Add<Image>(name);
        if (typeof(UnityEvent).IsAssignableFrom(type)) return Activator.CreateInstance(type);
        return null;
    }

    /// <summary>A script on a new inactive object, for its fields to be set before it wakes.</summary>
    private static T Script<T>(string name) where T : Component, new()
    {
        var gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject.AddComponent<T>();
    }

    private static T Add<T>(string name, bool active = true) where T : Component, new()
    {
        var component = new GameObject(name).AddComponent<T>();
        component.gameObject.SetActive(active);
        return component;
    }
}
