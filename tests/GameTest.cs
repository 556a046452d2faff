using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TalroDor.UI;
using UnityEngine;
using Xunit;

// The game's singletons and the engine's clock are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, each test with PlayerPrefs of its own.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string Prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
    protected Session Session;

    protected static UIController Menu { get { return Session.Find<UIController>(); } }
    protected static GlobalVars Vars { get { return GlobalVars.Instance; } }

    protected Session Start(string dataUrl = null)
    {
        return Session = Session.Start(dataUrl, Prefs);
    }

    /// <summary>Runs typed lines as the example does.</summary>
    protected void Run(params string[] lines)
    {
        foreach (var line in lines) Session.Run(line);
    }

    protected static bool Shown(UIController.ScreenType screen)
    {
        return Menu.Screens[(int)screen].activeSelf;
    }

    /// <summary>PlayerPrefs left by an earlier run, read by the next start.</summary>
    protected void Saved(Action write)
    {
        Engine.Boot();
        PlayerPrefs.file = Prefs;
        write();
        PlayerPrefs.Save();
    }

    public void Dispose()
    {
        File.Delete(Prefs);
    }
}

/// <summary>A data server on 127.0.0.1 that serves the files it is given by path.</summary>
public sealed class DataServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

    public DataServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(Url);
        listener.Start();
        Serve();
    }

    public string Url { get; private set; }

    public string this[string path]
    {
        set { Files["/" + path] = Encoding.UTF8.GetBytes(value); }
    }

    private async void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }
            if (Files.TryGetValue(context.Request.Url.AbsolutePath, out var body))
            {
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}
