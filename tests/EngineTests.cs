/*
 * Exercises the engine layer through the Scene, Player and Input test helpers: pooled objects and
 * particles, the reflection pool, camera shake, swipe gestures, game-center reporting, backend
 * params, ads, failed backend requests and store links. Each test first builds a scene (or loads
 * params), then advances time with Player.Frame or Scene.Frames and checks what is visible or
 * printed. Scene.Output captures printed text, so ads, leaderboards and opened URLs are checked as
 * strings. Tests that redirect global state, such as the backend URL or the persistent data path,
 * restore it in a finally block so later tests see the usual setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Framework.UI;
using engine;
using engine.Ad;
using engine.GameCenter;
using engine.pools;
using engine.utils;
using engine.utils.bmob.utils;
using UnityEngine;
using Xunit;

public class EngineTests
{
    /// <summary>
    /// Builds an inactive template object for pools, so the template itself never takes part in the
    /// scene's frames.
    /// </summary>
    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    [Fact]
    public void StoppedPooledParticleGoesBackToItsPool()
    {
        Scene.Build();
        GameObject prefab = Prefab("spark");
        prefab.AddComponent<ParticleSystem>();
        prefab.AddComponent<ParticleSystemRenderer>();
        // Stop-auto-destroy on the prefab plus _isPoolCreate on the obtained actor are what make a
        // stopped effect go back to its pool instead of being destroyed, which the second half
        // checks.
        prefab.AddComponent<ParticleActor>()._isStopAutoDestory = true;
        GameObjectPool pool = Pools.Create("spark", prefab, 2, 2);
        ParticleActor actor = (ParticleActor)pool.Obtain();
        actor._isPoolCreate = true;
        actor.SetParticleColor(Color.red);
        Player.Frame();
        Assert.True(actor.gameObject.activeSelf);
        // The colour is read from the particle system's main start colour, so SetParticleColor has
        // to write there.
        Assert.Equal(Color.red, actor._particleSystem.main.startColor.color);

        // Stopping the particles is the only trigger: one frame later the actor is inactive, and
        // the next Obtain hands back the very same instance, active and playing again.
        actor._particleSystem.Stop();
        Player.Frame();
        Assert.False(actor.gameObject.activeSelf);
        Assert.Same(actor, pool.Obtain());
        Assert.True(actor.gameObject.activeSelf);
        Assert.False(actor._particleSystem.isStopped);
    }

    [Fact]
    public void PoolKeepsAtMostMaxAndFreesLaterOffScreen()
    {
        Scene.Build();
        GameObject prefab = Prefab("coin");
        prefab.AddComponent<PoolGameObject>();
        // With both limits at 1, only one freed object is kept: a, freed first, is reused, while b
        // is dropped and a new object comes out instead.
        GameObjectPool pool = Pools.Create("coin", prefab, 1, 1);
        PoolGameObject a = pool.Obtain(), b = pool.Obtain();
        Pools.Free(a);
        Pools.Free(b);
        Assert.Same(a, pool.Obtain());
        Assert.NotSame(b, pool.Obtain());

        PoolGameObject c = pool.Obtain();
        // Delayed free of 0.5 s: at 0.4 s the object is untouched at the origin, and after 0.6 s
        // it has been moved away (off screen) but left active, and it is back in the pool.
        Pools.Free(c, 0.5f, true);
        Scene.Frames(0.4f);
        Assert.Equal(Vector3.zero, c.transform.position);
        Scene.Frames(0.2f);
        Assert.NotEqual(Vector3.zero, c.transform.position);
        Assert.True(c.gameObject.activeSelf);
        Assert.Same(c, pool.Obtain());
    }

    [Fact]
    public void ReflectionPoolPreloadsAFrameAtATimeAndKeepsMax()
    {
        Scene.Build();
        var pool = new ReflectionPool<List<int>>("lists", 4, 2);
        pool.SetInitCallback(list => list.Add(1));
        // Init(3) makes only one object at once (Count 1); the rest are made over the following
        // frames, reaching 3 within 0.1 s.
        pool.Init(3);
        Assert.Equal(1, pool.Count);
        Scene.Frames(0.1f);
        Assert.Equal(3, pool.Count);
        // Count stays at 3 after this Free, so the extra list is not kept, and Obtain returns a
        // preloaded list holding the init callback's 1 rather than the empty list just freed.
        pool.Free(new List<int>());
        Assert.Equal(3, pool.Count);
        Assert.Equal(new[] { 1 }, pool.Obtain());
    }

    [Fact]
    public void CameraShakesForItsDurationThenRests()
    {
        Scene.Build();
        Transform cam = Camera.main.transform;
        Vector3 rest = cam.localPosition;
        // Setting shakeDuration starts the shake; once the 0.2 s are over the local position must
        // equal the rest value exactly, not the last shaken offset.
        CameraShake.inst.shakeDuration = 0.2f;
        Player.Frame();
        Assert.NotEqual(rest, cam.localPosition);
        Scene.Frames(0.3f);
        Assert.Equal(rest, cam.localPosition);
    }

    [Fact]
    public void SwipeFiresOneDirectionAndShortMovesKeepIt()
    {
        Scene.Build();
        InputGesture gesture = InputGesture.inst;
        int ups = 0;
        gesture._upAction = () => ups++;
        Input.SetMouse(new Vector3(300, 600), true);
        Player.Frame();
        // The mouse stays down across a 100 px and then a 200 px upward move, yet _upAction fires
        // only once per press.
        Input.SetMouse(new Vector3(310, 700), true);
        Player.Frame();
        Input.SetMouse(new Vector3(310, 900), true);
        Player.Frame();
        Assert.Equal(1, ups);
        Assert.Equal(Vector3.up, gesture.CurrentDirection);

        Input.SetMouse(new Vector3(300, 600), false);
        Player.Frame();
        Input.SetMouse(new Vector3(300, 600), true);
        Player.Frame();
        // A 5 px move between press and release is too short to count as a swipe, so
        // CurrentDirection keeps the earlier up.
        Input.SetMouse(new Vector3(295, 600), false);
        Player.Frame();
        Assert.Equal(Vector3.up, gesture.CurrentDirection);
    }

    [Fact]
    public void PlayGamesSignsInAndShowsWhatWasReported()
    {
        Scene.Build();
        IGameCenter center = GameCenterManager.gameCenter;
        Assert.True(center.IsLogin);
        center.ReportScore(GameCenterIds.scoreid, 4321);
        center.ReportProgress("first_win", 100);
        string shown = Scene.Output(() => { center.ShowLeaderboard(GameCenterIds.scoreid); center.ShowAchievements(); });
        // The leaderboard line is the signed-in user's name, a space and the score.
        Assert.Contains(center.GetUserName() + " 4321", shown);
        Assert.Contains("first_win 100", shown);

        center.SignOut();
        Assert.False(center.IsLogin);
        // This score is sent while signed out; after signing back in (the callback gets
        // Environment.UserName) the leaderboard still lacks it, so reports made while signed out
        // are dropped.
        center.ReportScore(GameCenterIds.scoreid, 99999);
        string name = null;
        AppConfig.LoginGameCenter((ok, userName) => name = userName);
        Assert.Equal(Environment.UserName, name);
        Assert.DoesNotContain("99999", Scene.Output(() => center.ShowLeaderboard(GameCenterIds.scoreid)));
    }

    [Fact]
    public void ParamsComeFromTheBackendWithTheCallersDefault()
    {
        Scene.Build();
        string data = Application.persistentDataPath;
        // A fresh subfolder means nothing stored there yet, so the first read has to come from the
        // backend.
        Application.persistentDataPath = Path.Combine(data, "first-start");
        try
        {
            // The constructor is non-public, so Activator is asked for it; each call replaces the
            // singleton with an empty instance.
            Param.inst = (Param)Activator.CreateInstance(typeof(Param), true);
            // Before the backend answers, the caller's default is returned; Until then waits for
            // the fetched 150.
            Assert.Equal("7", Param.inst.GetParams("gameover_jlje", "7"));
            Scene.Until(() => Param.inst.GetParams("gameover_jlje", "7") == "150");
            Assert.Equal("x", Param.inst.GetParams("no_such_param", "x"));
            // A second fresh instance sees 150 at once, so the fetched values were stored under
            // persistentDataPath.
            Param.inst = (Param)Activator.CreateInstance(typeof(Param), true);
            Assert.Equal("150", Param.inst.GetParams("gameover_jlje", "7"));
        }
        finally
        {
            Application.persistentDataPath = data;
        }
    }

    [Fact]
    public void AdsShowAtTheParamsChanceAndBannerWhileOn()
    {
        Scene.LoadParams();
        bool closed = false;
        string shown = Scene.Output(() =>
        {
            AdManager.ShowDialog("ad_rand_pause");
            AdManager.ShowBanner(AdAlign.Bottom, "isShowBanner");
            AdManager.ShowOwnerAdDialog("ad_rand_index_owner", () => closed = true);
        });
        Assert.Contains("[ads] interstitial", shown);
        Assert.Contains("[ads] banner at the Bottom", shown);
        // The house ad names an app, and that app is never this game itself; the close callback
        // still runs.
        Assert.Contains("[ads] house ad for com.example.", shown);
        Assert.DoesNotContain("house ad for com.example.game", shown);
        Assert.True(closed);
        string none = Scene.Output(() =>
        {
            // Fifty rounds make a chance-based ad all but sure to show if its chance were above
            // zero, so the empty output means ad_rand_gameover never shows with the loaded params,
            // and unknown keys never show anything.
            for (int i = 0; i < 50; i++)
            {
                AdManager.ShowDialog("ad_rand_gameover");
                AdManager.ShowDialog("no_such_param");
                AdManager.ShowBanner(AdAlign.Top, "no_such_param");
                AdOwnerApp.ShowRandAppDialog("no_such_param");
            }
        });
        Assert.Equal(string.Empty, none);
    }

    [Fact]
    public void FailedRequestsGiveTheirErrorAndNoText()
    {
        Scene.Build();
        string text = "?", error = null;
        GameEngine.inst.StartCoroutine(BmobUtils.Find("NoSuchTable", "{}", string.Empty, (t, e) => { text = t; error = e; }));
        Scene.Until(() => error != null);
        // On an HTTP error the callback gets null text and an error carrying the status code.
        Assert.Null(text);
        Assert.Contains("404", error);

        // A closed backend address makes the request fail without any HTTP answer; the callback
        // must still give null text and a non-null error.
        Scene.PointBackend(Scene.FreeUrl());
        try
        {
            text = "?";
            error = null;
            GameEngine.inst.StartCoroutine(BmobUtils.Sql("select score from GameScore", string.Empty, (t, e) => { text = t; error = e; }));
            Scene.Until(() => error != null);
            Assert.Null(text);
        }
        finally
        {
            Scene.PointBackend(Scene.BackendUrl);
        }
    }

    [Fact]
    public void StoreLinksOpenThisAppAndTheMakersPage()
    {
        Scene.Build();
        // Both links are checked through the OpenURL line they print, one for this app's store
        // page and one for the maker's page.
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.game", Scene.Output(() => Scene.Click(Scene.Menu.GetChild("dingBtn"))));
        Assert.Contains("apps/dev?id=Example+Games", Scene.Output(AppConfig.ShowAllApp));
    }
}
