/*
 * Drives the game's screens end to end: menu coins and logo, runs and the new-best banner, combo
 * tips, revive, pause, game over rewards, the skin shop, the free-coin timer, sharing and the back
 * key. Tests start from the menu with Scene.Build or from a run with Scene.StartRun, click
 * FairyGUI children by name, advance time with Scene.Frames or Scene.Until, and check texts,
 * controllers and PlayerData totals. PlayerData is shared between tests, so assertions are made
 * relative to values read at the start, and tests that start a run go Home at the end. Global
 * switches such as Ads.rewardedVideoFinishes and Application.quitting are put back in finally
 * blocks.
 */
using System;
using System.IO;
using Assets.Scripts.Game.Core;
using Assets.Scripts.Game.UI;
using DeviceServices;
using engine.utils;
using FairyGUI;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void MenuShowsCoinsLogoAndWhetherTheShopIsAffordable()
    {
        Scene.Build();
        GComponent menu = Scene.Menu;
        // Spends exactly the current total, so the test starts at zero coins whatever earlier
        // tests earned.
        PlayerData.inst.SubJe(PlayerData.inst.GetTotalJe());
        MenuUI.inst.RefJeUI();
        Assert.Equal("0", menu.GetChild("goldPanel").asCom.GetChild("je").text);
        // The shop button's c1 controller shows affordability: index 0 with no coins, 1 once 100
        // are added.
        Assert.Equal(0, menu.GetChild("shopBtn").asCom.GetController("c1").selectedIndex);
        PlayerData.inst.AddJe(100);
        MenuUI.inst.RefJeUI();
        Assert.Equal("100", menu.GetChild("goldPanel").asCom.GetChild("je").text);
        Assert.Equal(1, menu.GetChild("shopBtn").asCom.GetController("c1").selectedIndex);
        // RefJeUI on a MenuUI whose object never became active must not throw; the test has no
        // assertion for it beyond running through.
        GameObject notStarted = new GameObject("menu");
        notStarted.SetActive(false);
        notStarted.AddComponent<MenuUI>().RefJeUI();

        GLoader logo = menu.GetChild("logo").asLoader;
        // Simplified Chinese picks the "Logo_zh" item, while Japanese falls back to the plain
        // "Logo", so languages without their own image use the base name.
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        Lang.SetLangImage(logo, "Logo");
        Assert.Equal(UIPackage.GetItemURL("UI", "Logo_zh"), logo.url);
        Application.systemLanguage = SystemLanguage.Japanese;
        Lang.SetLangImage(logo, "Logo");
        Assert.Equal(UIPackage.GetItemURL("UI", "Logo"), logo.url);
    }

    [Fact]
    public void BeatingTheBestShowsTheBannerOnceAndReachesGameOver()
    {
        Scene.StartRun();
        PlayerData.inst.SetMaxScore(10);
        // The best score is read back after SetMaxScore, and everything below is computed from it.
        int best = PlayerData.inst.GetBestScore();
        Transition banner = Scene.Game.GetTransition("t0");
        // Reaching the best only ties it and plays no banner; one more point beats it and starts
        // transition t0.
        PlayerData.inst.AddScore(best);
        Assert.False(banner.playing);
        PlayerData.inst.AddScore(1);
        Assert.True(banner.playing);
        Assert.Equal((best + 1).ToString(), Scene.Game.GetChild("scoreTxt").text);
        Scene.Frames(2);
        // Beating the best again later in the same run does not replay the banner, so it shows
        // once per run.
        PlayerData.inst.AddScore(5);
        Assert.False(banner.playing);

        MainUI.inst.ShowFHDialog();
        // Closing the revive dialog ends the run; the game-over dialog shows best + 6 as both the
        // score and the new best, and the same value is kept as the last score.
        Scene.Click(Scene.Shown("Public_FHGameDialog").GetChild("closeBtn"));
        Scene.Until(() => Scene.Shown("GameOverDialog") != null);
        GComponent over = Scene.Shown("GameOverDialog");
        Assert.Equal((best + 6).ToString(), over.GetChild("scoreTxt").text);
        Assert.Equal((best + 6).ToString(), over.GetChild("bestScorePanel").asCom.GetChild("bestScoreTxt").text);
        Assert.Equal(best + 6, PlayerData.inst.GetLastScore());
        Scene.Click(over.GetChild("homeBtn"));
        Scene.Frames(0.5f);
        Assert.NotNull(Scene.Shown("MenuView"));
    }

    [Fact]
    public void ComboTipStaysOnScreenAndGoesBackToThePool()
    {
        Scene.StartRun();
        int before = Scene.Game.numChildren;
        MainUI.inst.ShowComboTip(new Vector3(-100, 0, 0));
        GObject tip = Scene.Game.GetChildAt(before);
        // A point left of the screen is clamped so the tip's x is half its width.
        Assert.Equal(tip.width / 2, tip.x);
        Scene.Frames(1);
        // After a second the tip has been removed from the game view, and the next tip is the same
        // object taken back from the pool, this time clamped at the right edge.
        Assert.Equal(before, Scene.Game.numChildren);
        MainUI.inst.ShowComboTip(new Vector3(100, 0, 0));
        Assert.Same(tip, Scene.Game.GetChildAt(before));
        Assert.Equal(GRoot.inst.width - tip.width / 2, tip.x);
        Scene.Home();
    }

    [Fact]
    public void ReviveForAVideoGoesOnAndTheCountdownEndsTheRun()
    {
        Scene.StartRun();
        PlayerData.inst.AddScore(3);
        MainUI.inst.HideTapShootTips();
        MainUI.inst.ShowFHDialog();
        GComponent revive = Scene.Shown("Public_FHGameDialog");
        // A finished video revives: the dialog hides, the tap tips show again and the score of 3
        // is kept.
        Scene.Click(revive.GetChild("videoBtn"));
        Assert.False(revive.visible);
        Assert.True(Scene.Game.GetChild("tapShootTips").visible);
        Assert.Equal(3, PlayerData.inst.GetScore());

        // With the video not finishing, the dialog stays open even after six seconds and its timer
        // reads 0.
        Ads.rewardedVideoFinishes = false;
        try
        {
            MainUI.inst.ShowFHDialog();
            Scene.Click(revive.GetChild("videoBtn"));
            Scene.Frames(6);
            Assert.True(revive.visible);
            Assert.Equal("0", revive.GetChild("timeTxt").text);
        }
        finally
        {
            Ads.rewardedVideoFinishes = true;
        }

        // Left alone, the countdown ends the run between 4.5 and 5.5 s: the dialog hides and game
        // over shows.
        MainUI.inst.ShowFHDialog();
        Scene.Frames(4.5f);
        Assert.Null(Scene.Shown("GameOverDialog"));
        Scene.Frames(1);
        Assert.False(revive.visible);
        Assert.NotNull(Scene.Shown("GameOverDialog"));
        MainUI.inst.HideGameOverDialog();
        Scene.Home();
    }

    [Fact]
    public void PauseStopsTimeAndItsButtonsAnswer()
    {
        Scene.StartRun();
        Scene.Click(Scene.Game.GetChild("pauseBtn"));
        // Pausing sets Time.timeScale to 0; each sound-button click flips both the setting and the
        // button's selected state.
        GComponent pause = Scene.Shown("PauseDialog");
        Assert.Equal(0, Time.timeScale);
        bool sound = Sounds.inst.IsSoundOn();
        Scene.Click(pause.GetChild("soundBtn"));
        Assert.Equal(!sound, Sounds.inst.IsSoundOn());
        Assert.Equal(!sound, pause.GetChild("soundBtn").asButton.selected);
        Scene.Click(pause.GetChild("soundBtn"));
        Assert.Equal(sound, Sounds.inst.IsSoundOn());

        // Continuing closes the dialog and restores time within 0.5 s; the same pause component is
        // reused on every later opening.
        Scene.Click(pause.GetChild("jxGameBtn"));
        Scene.Frames(0.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Scene.Shown("PauseDialog"));

        PlayerData.inst.AddScore(4);
        Scene.Click(Scene.Game.GetChild("pauseBtn"));
        // Restart clears the score, including the 4 points added, and leaves time running in a new
        // game view.
        Scene.Click(pause.GetChild("restartGameBtn"));
        Scene.Frames(0.5f);
        Assert.Equal(0, PlayerData.inst.GetScore());
        Assert.Equal(1, Time.timeScale);
        Assert.NotNull(Scene.Shown("GameView"));

        Scene.Click(Scene.Game.GetChild("pauseBtn"));
        Scene.Click(pause.GetChild("goHome"));
        Scene.Frames(0.5f);
        Assert.Null(Scene.Shown("GameView"));
        Assert.NotNull(Scene.Shown("MenuView"));
        Assert.True(GameManager.inst.IsMenuUI());
    }

    [Fact]
    public void GameOverPaysTheParamsCoinsForAVideoAndReplays()
    {
        Scene.StartRun();
        Scene.LoadParams();
        GameManager.inst.ShowGameOverDialog(false);
        GComponent over = Scene.Shown("GameOverDialog");
        GComponent video = over.GetChild("videoBtn").asCom;
        // The video reward shown comes from the params (150); clicking pays it, updates the menu's
        // gold text and hides the button.
        Assert.Equal("150", video.GetChild("jlJeCnt").text);
        int je = PlayerData.inst.GetTotalJe();
        Scene.Click(video);
        Assert.Equal(je + 150, PlayerData.inst.GetTotalJe());
        Assert.Equal((je + 150).ToString(), Scene.Menu.GetChild("goldPanel").asCom.GetChild("je").text);
        Assert.False(video.visible);

        Scene.Click(over.GetChild("replayBtn"));
        Scene.Frames(0.5f);
        Assert.Null(Scene.Shown("GameOverDialog"));
        Assert.NotNull(Scene.Shown("GameView"));
        // Going home after a dialog opened by the close button shows no interstitial; otherwise it
        // shows one.
        foreach (bool isClickCloseBtn in new[] { true, false })
        {
            GameManager.inst.ShowGameOverDialog(isClickCloseBtn);
            string shown = Scene.Output(() => Scene.Click(over.GetChild("homeBtn")));
            Assert.Equal(!isClickCloseBtn, shown.Contains("[ads] interstitial"));
        }
        Scene.Home();
    }

    [Fact]
    public void ShopBuysWithEnoughCoinsAndOnlyTipsWhenShort()
    {
        Scene.Build();
        Scene.Click(Scene.Menu.GetChild("shopBtn"));
        GComponent shop = Scene.Shown("Public_ShopDialog");
        Assert.False(Scene.Menu.GetChild("shopBtn").visible);
        GList list = shop.GetChild("list").asList;
        int id = 2;
        while (PlayerData.inst.GetUnLockSkins().Contains("," + id + ",")) id++;
        GButton item = list.GetChildAt(id - 1).asButton;
        int selected = PlayerData.inst.GetSelectModelId();
        PlayerData.inst.SubJe(PlayerData.inst.GetTotalJe());

        // With no coins the shortage tip opens and the selection stays on the old skin.
        Scene.Click(item);
        Assert.NotNull(Scene.Shown("Public_金币不够提示"));
        Assert.False(item.selected);
        Assert.True(list.GetChildAt(selected - 1).asButton.selected);
        Assert.Equal(selected, PlayerData.inst.GetSelectModelId());

        // Adding exactly the skin's price buys it: coins drop to 0, the id is unlocked and
        // selected, and the row's c1 shows index 1.
        PlayerData.inst.AddJe(PlayerData.inst.GetSkinDj(id));
        Scene.Click(item);
        Assert.Equal(0, PlayerData.inst.GetTotalJe());
        Assert.Contains("," + id + ",", PlayerData.inst.GetUnLockSkins());
        Assert.Equal(id, PlayerData.inst.GetSelectModelId());
        Assert.True(item.selected);
        Assert.Equal(1, item.GetController("c1").selectedIndex);

        // Row 0 is skin 1, already unlocked, so selecting it costs nothing.
        Scene.Click(list.GetChildAt(0));
        Assert.Equal(1, PlayerData.inst.GetSelectModelId());
        Assert.Equal(0, PlayerData.inst.GetTotalJe());

        string unlocked = PlayerData.inst.GetUnLockSkins();
        Scene.Click(shop.GetChild("randUnLockBtn"));
        // A random unlock appends the new id and a comma, so the list grows by the selected id's
        // digits plus 1; this shows it also selects the skin it unlocked. Example: ",1,2," plus 7
        // gives ",1,2,7,", three characters longer.
        Assert.Equal(unlocked.Length + PlayerData.inst.GetSelectModelId().ToString().Length + 1, PlayerData.inst.GetUnLockSkins().Length);
        Assert.False(shop.GetChild("randUnLockBtn").visible);

        Scene.Click(shop.GetChild("closeBtn"));
        Assert.Null(Scene.Shown("Public_ShopDialog"));
        Assert.True(Scene.Menu.GetChild("shopBtn").visible);

        int selectedId = 1;
        // A shop whose 3 skins are all unlocked: five random unlocks must keep the selection
        // within 1 to 3 and never pick an id past the skin count.
        var fewSkins = new engine.UI.CommonShopUI(new GameObject("fewSkins").transform)
        {
            _GetUnlockSkins = () => ",1,2,3,", _GetSkinCount = () => 3, _GetSelectModelId = () => selectedId,
            _SetSelectModelId = id => selectedId = id, _GetSpriteById = id => null,
        };
        for (int i = 0; i < 5; i++)
        {
            fewSkins.Show();
            Scene.Click(Scene.Shown("Public_ShopDialog").GetChild("randUnLockBtn"));
            Assert.InRange(selectedId, 1, 3);
            Scene.Click(Scene.Shown("Public_ShopDialog").GetChild("closeBtn"));
        }
    }

    [Fact]
    public void RewardTimerIsReadyOnlyWhenItsTimeIsUp()
    {
        Scene.Build();
        var timer = new DailyRewardController { rewardIntervalMinutes = 10 };
        string waiting = null;
        bool ready = false;
        timer.SetUpdateTimeAction(text => waiting = text, () => ready = true);
        timer.ResetNextRewardTime();
        timer.UpdateTime();
        Assert.False(ready);
        // Ten minutes shows 10:00, or 09:5x if a few seconds went by before the first update.
        Assert.Matches("^(10:00|09:5[0-9])$", waiting);
        timer.rewardIntervalMinutes = 0;
        timer.ResetNextRewardTime();
        timer.UpdateTime();
        Assert.True(ready);
    }

    [Fact]
    public void FreeCoinsPayWhenReadyAndDoubleForAVideo()
    {
        Scene.Build();
        // A separate controller with a zero interval resets the shared next-reward time, so after
        // one frame the menu's button reads READY!.
        new DailyRewardController { rewardIntervalMinutes = 0 }.ResetNextRewardTime();
        GButton button = Scene.Menu.GetChild("jljeBtn").asButton;
        Player.Frame();
        Assert.Equal("READY!", button.GetChild("waitTimeTxt").text);
        int je = PlayerData.inst.GetTotalJe();
        Scene.Click(button);
        GComponent dialog = Scene.Shown("Public_FreeCoinDialog");
        int coins = int.Parse(dialog.GetChild("goldTxt").text);
        // The free coins are 50 to 100 and are added a second after the dialog opens; the button
        // then goes untouchable with a countdown starting at 09:.
        Assert.InRange(coins, 50, 100);
        Scene.Frames(1);
        Assert.Equal(je + coins, PlayerData.inst.GetTotalJe());
        Assert.False(button.touchable);
        Assert.StartsWith("09:", button.GetChild("waitTimeTxt").text);

        // The video button adds twice the amount again, for three times the coins in all.
        Scene.Click(dialog.GetChild("freeGoldBtn"));
        Scene.Frames(1);
        Assert.Equal(je + coins * 3, PlayerData.inst.GetTotalJe());
        Scene.Click(dialog.GetChild("closeBtn"));
        // Clicking the untouchable button after closing opens no dialog.
        Scene.Click(button);
        Assert.Null(Scene.Shown("Public_FreeCoinDialog"));
    }

    [Fact]
    public void ShareSendsThePhotoAndTheBestScoreInThePlayersLanguage()
    {
        Scene.Build();
        string best = PlayerData.inst.GetBestScore().ToString();
        string file = Path.Combine(Application.persistentDataPath, "share.png");
        // The image is deleted first, so finding it afterwards proves this share wrote it; its
        // first byte matches the PNG signature.
        File.Delete(file);
        Application.systemLanguage = SystemLanguage.ChineseSimplified;
        string shared = Scene.Output(() => { Scene.Click(Scene.Menu.GetChild("shareBtn")); Player.Frame(); });
        Assert.Contains("[share] 我在这个游戏里得了" + best + "分", shared);
        Assert.Contains("image: " + file, shared);
        Assert.Equal(0x89, File.ReadAllBytes(file)[0]);
        // Korean has no text of its own, so the share falls back to the English sentence.
        Application.systemLanguage = SystemLanguage.Korean;
        shared = Scene.Output(() => { MenuUI.inst.ClickShareBtn(); Player.Frame(); });
        Assert.Contains("[share] I scored " + best + " in this game!", shared);
    }

    [Fact]
    public void BackQuitsOnlyFromTheMenu()
    {
        int quits = 0;
        Action quit = () => quits++;
        Application.quitting += quit;
        try
        {
            Scene.StartRun();
            // Escape during a run does not quit; only from the menu does it raise
            // Application.quitting.
            Input.PressKey(KeyCode.Escape);
            Player.Frame();
            Assert.Equal(0, quits);
            Scene.Home();
            Input.PressKey(KeyCode.Escape);
            Player.Frame();
            Assert.Equal(1, quits);
        }
        finally
        {
            Application.quitting -= quit;
        }
    }
}
