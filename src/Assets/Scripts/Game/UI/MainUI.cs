/*
 * Drives the in-game score display and its two modal dialogs. It shows the running score from
 * PlayerData, places pooled combo tips at world positions, and builds the game-over and pause
 * dialogs the first time each is needed. Start fills the fields that UpdateScore, ShowComboTip and
 * GetScoreTxtPos read, so it must run before them. The game-over buttons are wired once but read
 * _gameOver_isClickCloseBtn, which each ShowGameOverDialog call overwrites, so they act on the
 * latest showing. The hide methods fade dialogs out rather than destroying them, and later
 * showings reuse the same components.
 */
using System;
using DG.Tweening;
using engine;
using engine.utils.bmob.utils;
using engine.Ad;
using UnityEngine;
using engine.utils;
using FairyGUI;
using Assets.Scripts.Game.Core;
using engine.UI;
using Assets.Scripts.Framework.UI;

namespace Assets.Scripts.Game.UI
{
    /// <summary>
    /// 游戏主界面
    /// </summary>
    public class MainUI : SingleBaseMonoBehaviour<MainUI>
    {
        /// <summary>
        /// Assigned in the inspector; its ui component is the root that every child lookup below
        /// starts from.
        /// </summary>
        public UIPanel _uiPanel; //UIPanel
        GComponent _uiView;
        //提示点击射击提示面板
        GObject _tapShootTips;
        //积分文本
        GTextField _scoreTxt;
        Camera _mainCamera;
        /// <summary>
        /// Combo tips are taken from this pool and returned once their transition ends, so repeated
        /// combos reuse components.
        /// </summary>
        GObjectPool _pool;

        GComponent _newScoreTip;

        //游戏结束面板
        GComponent _gameOverDialog;
        GComponent _gameOver_videoBtn;
        GTextField _gameOver_jljeCntTxt;
        GTextField _gameOver_comboTxt, _gameOver_scoreTxt,_gameOver_bestScoreTxt;
        /// <summary>
        /// Reloaded from Param on every showing, then both displayed on the video button and
        /// credited when a rewarded video finishes.
        /// </summary>
        int _gameOver_jljeCnt;//奖励金币数量
        bool _gameOver_isClickCloseBtn;//latest showing's value, read by replay and home

        //游戏暂停面板
        GComponent _pauseDialog;
        /// <summary>
        /// Built together with the pause dialog from its sound and music buttons, and refreshed
        /// each time the dialog is shown.
        /// </summary>
        FGUISoundSwitch _pause_fsw;
        void Start()
        {
            _mainCamera = Camera.main;
            _pool = new GObjectPool(_transform);
            _uiView = _uiPanel.ui;

            _newScoreTip = _uiView.GetChild("newScoreTip").asCom;
            // Parks the tip left of the view's origin, its full width plus 5 pixels out, which is
            // the start point ShowNewScoreTip later writes into the transition.
            _newScoreTip.x = -_newScoreTip.width - 5;


            _scoreTxt = _uiView.GetChild("scoreTxt").asTextField;

            _uiView.GetChild("pauseBtn").onClick.Add(ClickPauseBtn);


            _tapShootTips = _uiView.GetChild("tapShootTips");

            // The view stays hidden until ShowUI is called.
            HideUI();

            // Registers UpdateScore as PlayerData's score callback, replacing any earlier one,
            // then draws the starting value once.
            PlayerData.inst.onScoreUpdate = UpdateScore;
            UpdateScore(0);

        }
        private void ClickPauseBtn() {
            ShowPauseDialog();
        }
        /// <summary>
        /// Always shows the score read back from PlayerData, not the argument. The record tip needs
        /// the GameManager flag set, a stored best above 0, and a higher score, for example best 40
        /// and score 41. It then clears the flag so the tip plays once, and stores 41 as the max.
        /// </summary>
        public void UpdateScore(int s) {
            int score = PlayerData.inst.GetScore();
            _scoreTxt.text = score + string.Empty;


            int bestScore = PlayerData.inst.GetBestScore();
            if (GameManager.inst._isStartGameNewScoreTip && bestScore > 0 && score > bestScore)
            {
                GameManager.inst._isStartGameNewScoreTip = false;
                ShowNewScoreTip();
                PlayerData.inst.SetMaxScore(score);
            }
        }
        /// <summary>
        /// Picks a random page of the tip's first controller. The int overload of Random.Range
        /// excludes its maximum, so pages 0 to pageCount-1 can all appear.
        /// </summary>
        public void ShowComboTip(Vector3 worldPos) {
            GComponent tip = _pool.GetObject("ui://b20ssbduj7ug24").asCom;
            Controller c1 = tip.GetControllerAt(0);
            int pagecount = c1.pageCount;
            c1.selectedIndex= UnityEngine.Random.Range(0, pagecount );
            _uiView.AddChild(tip);
            Vector2 pos = FGUIUtils.WorldToUIScreenPoint(_mainCamera, worldPos);
            // The clamp treats pos as the tip's horizontal centre. For example, with a width of
            // 200 on a 750-wide root, x 50 becomes 100 and x 700 becomes 650, so the whole tip
            // stays on screen.
            if (pos.x < tip.width / 2)
            {
                pos.x = tip.width / 2;
            }
            else if (pos.x + tip.width / 2 >= GRoot.inst.width) {
                pos.x = GRoot.inst.width - tip.width / 2;
            }
            tip.position = pos;
            tip.GetTransitionAt(0).Play(() => {
                tip.RemoveFromParent();
                _pool.ReturnObject(tip);
            });
        }
        /// <summary>
        /// Takes the point just under the score text, converts it to world space and zeroes z. The
        /// Vector3 is then narrowed to a Vector2 on return.
        /// </summary>
        public Vector2 GetScoreTxtPos() {
            Vector2 pos = _scoreTxt.position;
            pos.y += _scoreTxt.height;
            Vector3 worldPos= FGUIUtils.UIPointToWorld(_mainCamera,pos);
            worldPos.z = 0;
            return worldPos;
        }
        public void HideUI()
        {
            _uiView.visible = false;
        }
        public void ShowUI()
        {
            _uiView.visible = true;
        }
        /// <summary>
        /// The close callback opens the game-over dialog only if it is not already visible, so it
        /// never fades in twice.
        /// </summary>
        public void ShowFHDialog()
        {
            CommonFHUI.inst.Show(FHSuccess, (bool isClickCloseBtn) => {
                if (_gameOverDialog == null || !_gameOverDialog.visible)
                {
                    GameManager.inst.ShowGameOverDialog(isClickCloseBtn);
                }
            }, 5);
        }
        private void FHSuccess() {
            GameManager.inst.FHGame();
        }
        /// <summary>
        /// The dialog is built on the first call only. Later calls refresh the video button, the
        /// reward amount and the score texts, then fade in again.
        /// </summary>
        public void ShowGameOverDialog(bool isClickCloseBtn)
        {
            _gameOver_isClickCloseBtn = isClickCloseBtn;
            if (_gameOverDialog == null) {
                _gameOverDialog = UIPackage.CreateObject("UI", "GameOverDialog").asCom;
                _gameOverDialog.AddGRootToMakeFullScreenCenter();


                _gameOver_scoreTxt = _gameOverDialog.GetChild("scoreTxt").asTextField;
                _gameOver_bestScoreTxt = _gameOverDialog.GetChild("bestScorePanel").asCom.GetChild("bestScoreTxt").asTextField;
                _gameOver_comboTxt = _gameOverDialog.GetChild("comboPanel").asCom.GetChild("comboTxt").asTextField;


                _gameOver_videoBtn = _gameOverDialog.GetChild("videoBtn").asCom;
                _gameOver_jljeCntTxt = _gameOver_videoBtn.GetChild("jlJeCnt").asTextField;
                GObject goldIcon = _gameOver_videoBtn.GetChild("goldIcon");
                // After a finished video, the button is hidden and collapsed to zero height before
                // the coins are credited, so it can't be clicked again during this showing.
                _gameOver_videoBtn.onClick.Add(() => {
                    AdManager.ShowRewardedVideo(() => {
                        _gameOver_videoBtn.visible = false;
                        _gameOver_videoBtn.height = 0;

                        PlayerData.inst.AddJe(_gameOver_jljeCnt);

                        Sounds.inst.PlayOneShotSound("gold");
                        MenuUI.inst.RefJeUI();
                    }, null);
                });
                _gameOverDialog.GetChild("shareBtn").onClick.Add(() => {
                    MenuUI.inst.ClickShareBtn();
                });

                _gameOverDialog.GetChild("replayBtn").onClick.Add(() => {
                    // An ad dialog is requested here only when none was requested on showing. As a
                    // result, exactly one request happens between opening this dialog and leaving
                    // it by replay or home.
                    if (!_gameOver_isClickCloseBtn)
                    {
                        AdManager.ShowDialog("ad_rand_gameover");
                    }
                    GameManager.inst.ReplayGame();
                });
                _gameOverDialog.GetChild("rankBtn").onClick.Add(() => {
                    MenuUI.inst.ClickRankBtn();
                });
                _gameOverDialog.GetChild("homeBtn").onClick.Add(() => {
                    if (!_gameOver_isClickCloseBtn)
                    {
                        AdManager.ShowDialog("ad_rand_go_home");
                    }

                    GoHome();
                });


            }
            //视频按钮
            if (AdManager.IsLoadedRewardedVideo())
            {
                // Height follows visibility, restored to initHeight or set to 0, so a hidden
                // button also gives up its layout space.
                _gameOver_videoBtn.visible = true;
                _gameOver_videoBtn.height = _gameOver_videoBtn.initHeight;
            }
            else {
                _gameOver_videoBtn.visible = false;
                _gameOver_videoBtn.height = 0;
            }

            // The parameter is read as a string with "100" as its default, and the converted value
            // falls back to the 100 passed to Str2Int.
            _gameOver_jljeCnt = G.Str2Int(Param.inst.GetParams("gameover_jlje", "100"), 100);
            _gameOver_jljeCntTxt.text = _gameOver_jljeCnt + string.Empty;
            UpdateGameOverDialogData();

            // Starts fully transparent and reaches full opacity over 0.3 seconds.
            _gameOverDialog.alpha = 0;
            _gameOverDialog.visible = true;
            _gameOverDialog.TweenFade(1, 0.3f);


            if (LG.Debug)
            {
                Debug.Log("ShowGameOverDialog isClickCloseBtn:" + isClickCloseBtn);
            }
            // When the dialog was reached through the close button, the ad is requested now and
            // the replay and home handlers skip theirs.
            if (isClickCloseBtn)
            {
                AdManager.ShowDialog("ad_rand_gameover");
            }
        }
        /// <summary>
        /// 返回首页
        /// </summary>
        void GoHome()
        {
            // Fades out the overlays before handing control to GameManager. Each dialog hide does
            // nothing if that dialog was never built or is already hidden.
            HideGameOverDialog();
            HidePauseDialog();
            HideTapShootTips();

            GameManager.inst.GoHome();
        }
        
        public void HidePauseDialog() {
            if (_pauseDialog != null && _pauseDialog.visible) {
                // Visibility is switched off only after the fade completes. Alpha stays at 0
                // afterwards, which is why ShowPauseDialog sets it back to 1.
                _pauseDialog.TweenFade(0, 0.3f).OnComplete(()=> {
                    _pauseDialog.visible = false;
                });
            }
        }
        private void UpdateGameOverDialogData()
        {
            _gameOver_bestScoreTxt.text = PlayerData.inst.GetBestScore() + string.Empty;
            _gameOver_scoreTxt.text = PlayerData.inst.GetScore() + string.Empty;
            _gameOver_comboTxt.text = PlayerData.inst.GetNowMaxComboCnt() + string.Empty;
        }
        //隐藏游戏结束面板
        public void HideGameOverDialog()
        {
            if (_gameOverDialog!=null && _gameOverDialog.visible)
            {
                // Alpha is left at 0 here, and ShowGameOverDialog sets it to 0 again anyway before
                // fading in.
                _gameOverDialog.TweenFade(0, 0.3f).OnComplete(()=> {
                    _gameOverDialog.visible = false;
                });
            }
        }
        //隐藏提示文本
        public void HideTapShootTips()
        {
            if (_tapShootTips!=null)
            {
                _tapShootTips.visible = false;
            }
        }
        //显示提示文本
        public void ShowTapShootTips()
        {
            if (_tapShootTips != null)
            {
                _tapShootTips.visible = true;
            }
        }
        public void ShowPauseDialog() {
            if (_pauseDialog == null) {
                _pauseDialog = UIPackage.CreateObject("UI", "PauseDialog").asCom;
                _pauseDialog.AddGRootToMakeFullScreenCenter();

                _pauseDialog.GetChild("jxGameBtn").onClick.Add(() => {
                    GameManager.inst.JxGame();
                });
                _pauseDialog.GetChild("restartGameBtn").onClick.Add(() => {
                    GameManager.inst.ReplayGame();
                });
                _pauseDialog.GetChild("goHome").onClick.Add(() => {
                    GoHome();
                });

                GButton soundBtn= _pauseDialog.GetChild("soundBtn").asButton;
                GButton musicBtn = _pauseDialog.GetChild("musicBtn").asButton;

                _pause_fsw = new FGUISoundSwitch(soundBtn,musicBtn);
            }

            // Freezes scaled time while paused; nothing in this class restores Time.timeScale.
            Time.timeScale = 0;
            _pauseDialog.alpha = 1;
            _pauseDialog.visible = true;
            // Syncs the two toggle buttons with the current sound settings every time the dialog
            // opens, not just when it is built.
            _pause_fsw.UpdateStatus();

            AdManager.ShowDialog("ad_rand_pause");
        }
        /// <summary>
        /// Rewrites both start points of the view's t0 transition from the tip's current width and
        /// y before playing it. This way the slide starts fully off screen even if the tip's size
        /// has changed.
        /// </summary>
        public void ShowNewScoreTip() {
            Transition t0 = _uiView.GetTransition("t0");
            
            float w = _newScoreTip.width;
            w += 5;
            float y = _newScoreTip.y;
            t0.SetValue("initX1", -w,y);
            t0.SetValue("initX2", -w, y);
            t0.Play();
        }
    }
}
