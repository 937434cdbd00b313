using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Assets.Scripts.Framework.Utils;
using Assets.Scripts.Game.UI;
using engine.utils.bmob.utils;
using FairyGUI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The example's scene, built once for all tests, with the backend stand-in on a free port
/// of its own, where RunConfig's [Bmob] Url is pointed, serving the tests' own data. It stays up for
/// the whole run; a test makes it unreachable by pointing the Url at another free port.</summary>
static class Scene
{
    const string Data = @"{""GameScore"":[{""objectId"":""a1"",""username"":""Ann"",""score"":30},{""objectId"":""c3"",""username"":""Cid"",""score"":50},
        {""objectId"":""me"",""username"":""Me"",""score"":20},{""objectId"":""b2"",""username"":""Bob"",""score"":50},{""objectId"":""z0"",""username"":""Zed"",""score"":0}],
        ""Params"":[{""name"":""gameover_jlje"",""value"":""150""},{""name"":""ad_rand_pause"",""value"":""100""},{""name"":""ad_rand_gameover"",""value"":""0""},{""name"":""ad_rand_go_home"",""value"":""100""},
        {""name"":""ad_rand_index_owner"",""value"":""100""},{""name"":""isShowBanner"",""value"":""1""}]}";
    static bool _built;
    static string _config;
    public static string BackendUrl;

    public static void Build()
    {
        if (_built) return;
        _built = true;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
        string dataFile = Path.Combine(Application.persistentDataPath, "data.json");
        File.WriteAllText(dataFile, Data);
        _config = Resources.Load<TextAsset>("Config/RunConfig").text;
        BackendUrl = FreeUrl();
        PointBackend(BackendUrl);
        BmobServer.Server.Start(BackendUrl + "/", dataFile);
        Program.BuildScene();
        Player.Frame();
        LoadParams();
    }

    /// <summary>A local address on a port where nothing listens.</summary>
    public static string FreeUrl()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        return url;
    }

    /// <summary>Reopens the configuration from RunConfig's text with [Bmob] Url set to url.</summary>
    public static void PointBackend(string url)
    {
        ConfigManager.inst.ini.OpenFromString(Regex.Replace(_config, "(?m)^Url=.*$", "Url=" + url));
    }

    /// <summary>Asks for the online parameters anew and waits until they are in, kept or answered.</summary>
    public static void LoadParams()
    {
        Param.inst = (Param)Activator.CreateInstance(typeof(Param), true);
        Until(() => Param.inst.GetParams("gameover_jlje", null) != null);
    }

    public static void Frames(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++) Player.Frame();
    }

    /// <summary>Runs frames, in real time too, until the condition holds; fails after 5 seconds.</summary>
    public static void Until(Func<bool> condition)
    {
        for (int i = 0; !condition(); i++)
        {
            Assert.True(i < 500, "timed out");
            Player.Frame();
            Thread.Sleep(10);
        }
    }

    public static void Click(GObject obj)
    {
        obj.Click();
        Player.Frame();
    }

    /// <summary>The shown top-level view or dialog of that name.</summary>
    public static GComponent Shown(string name)
    {
        for (int i = GRoot.inst.numChildren - 1; i >= 0; i--)
        {
            GObject obj = GRoot.inst.GetChildAt(i);
            if (obj.name == name && obj.visible) return obj.asCom;
        }
        return null;
    }

    public static GComponent Menu { get { return MenuUI.inst._uiPanel.ui; } }
    public static GComponent Game { get { return MainUI.inst._uiPanel.ui; } }

    /// <summary>From the menu, a mode button starts a run.</summary>
    public static void StartRun()
    {
        Build();
        Assert.NotNull(Shown("MenuView"));
        Click(Menu.GetChild("timeModeBtn"));
    }

    public static void Home()
    {
        Assets.Scripts.Game.Core.GameManager.inst.GoHome();
        Frames(0.5f);
    }

    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
