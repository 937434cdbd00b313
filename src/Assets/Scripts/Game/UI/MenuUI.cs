/*
 * Runs the main menu. Start binds the menu buttons, builds the coin reward dialog, initialises
 * PlayerData and links GameManager, requests login, rating and ads, and fills in the coin and
 * score displays. Awake publishes the instance through the static inst field, which lets MainUI
 * call RefJeUI, ClickShareBtn and ClickRankBtn. The shop is built on first use, with delegates
 * that point at PlayerData, and purchases redraw the coin total and the shop button's state.
 * Update ticks the reward dialog only while GameManager reports that the menu is active.
 */
using engine;
using engine.UI;
using engine.Ad;
using engine.utils;
using FairyGUI;
using UnityEngine;
using engine.GameCenter;
using engine.utils.bmob.utils;
using DG.Tweening;
using Assets.Scripts.Game.Core;
using Assets.Scripts.Framework.UI;

public static class GPGSIds
{
    public const string leaderboard_score = "YOUR_LEADERBOARD_ID";
}

namespace Assets.Scripts.Game.UI
{
    public class MenuUI : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if more than one instance wakes, the last one to do so is kept.
        /// </summary>
        public static MenuUI inst;
        public UIPanel _uiPanel;//UIPanel
        GComponent _uiView;//UIView

        //奖励对话框
        CommonRewardUI _rewardDialog;
        GButton _jljeBtn;
        GTextField _coinsWaitTime;

        //绿色金币面板
        GComponent _goldPanel;
        GTextField _goldTxt;

        GButton _shopBtn;

        GLoader _logoGLoader;
        GTextField _scoreTxt, _bestScoreTxt;
        GComponent _scorePanel;

        CommonShopUI _shopUI;
        FGUIHideAndShow _hideAndShow;
        void Awake()
        {
            inst = this;

            // Set in Awake so the global button click sound is in place before Start binds any
            // buttons.
            UIConfig.buttonSound = Sounds.inst.GetFGUISound("btnclick");
        }
        void Start()
        {
            Sounds.inst.PlayBgMusic("music");

            _uiView = _uiPanel.ui;
            _shopBtn = _uiView.GetChild("shopBtn").asButton;
            _shopBtn.onClick.Add(ClickShopBtn);

            _goldPanel = _uiView.GetChild("goldPanel").asCom;
            _goldTxt = _goldPanel.GetChild("je").asTextField;

            _jljeBtn = _uiView.GetChild("jljeBtn").asButton;
            // The lambda reads _rewardDialog when clicked, so it can be registered before the
            // dialog is constructed a few lines below.
            _jljeBtn.onClick.Add(()=> {
                _rewardDialog.Show();
            });
            _coinsWaitTime = _jljeBtn.GetChild("waitTimeTxt").asTextField;
            // The dialog receives the button and its wait-time text to manage itself, and calls
            // RewardSuccess with the coin amount earned.
            _rewardDialog = new CommonRewardUI(gameObject, _jljeBtn, _coinsWaitTime,10,50,100,RewardSuccess);
            _rewardDialog.SetShowingCoinMoveTarget(_goldPanel.GetChild("goldIcon"));

            _uiView.GetChild("rankBtn").onClick.Add(ClickRankBtn);
            _uiView.GetChild("shareBtn").onClick.Add(ClickShareBtn);
            _uiView.GetChild("moreGameBtn").onClick.Add(ClickMoreGameBtn);
            _uiView.GetChild("dingBtn").onClick.Add(ClickDingBtn);
            _uiView.GetChild("timeModeBtn").onClick.Add(ClickTimeModeBtn);
            _uiView.GetChild("jdModeBtn").onClick.Add(ClickJDModeBtn);
            _scorePanel = _uiView.GetChild("scorePanel").asCom;
            _scoreTxt = _scorePanel.GetChild("scoreTxt").asTextField;
            _bestScoreTxt = _scorePanel.GetChild("bestScoreTxt").asTextField;

            // Initialises PlayerData before GameManager is linked and before the score and coin
            // reads at the end of Start.
            PlayerData.inst.InitOnce();
            GameManager.inst.SetMenuUI();
            AppConfig.LoginGameCenter(null);
            AppConfig.ShowRateDialog();
            AdManager.ShowBanner(AdAlign.Bottom,"isShowBanner");
            AdManager.ShowOwnerAdDialog("ad_rand_index_owner", null);
            AdOwnerApp.ShowRandAppDialog(string.Empty);

            _logoGLoader = _uiView.GetChild("logo").asLoader;
            Lang.SetLangImage(_logoGLoader, "Logo");

            // Exiting is allowed only while GameManager reports the menu is active. This is
            // checked through the delegate rather than fixed at registration.
            AppConfig.AddAndroidOneKeyDownExitApp(gameObject, ()=> {
                return GameManager.inst.IsMenuUI();
                    
            });
            UpdateBestScoreAndCombo();
            RefJeUI();
            _uiView.GetChild("n10").AddSafeAreaRelation(RelationType.Bottom_Top, 10);

            // Setting the width to 0 together with hiding the button removes it from the layout as
            // well.
            _uiView.GetChild("moreGameBtn").visible =false;
            _uiView.GetChild("moreGameBtn").width =0;
        }
        
        /// <summary>
        /// The mode is selected first, so it is already set when DoStartGame runs.
        /// </summary>
        void ClickTimeModeBtn()
        {
            GameManager.inst.SetTimeMode();
            GameManager.inst.DoStartGame();
        }
        void ClickJDModeBtn()
        {
            GameManager.inst.SetJdMode();
            GameManager.inst.DoStartGame();
        }
        void ClickDingBtn()
        {
            AppConfig.Ding();
        }
        void ClickMoreGameBtn()
        {
            AppConfig.ShowAllApp();
        }
        public void ClickRankBtn()
        {
            GameCenterManager.gameCenter.ShowLeaderboard(GameCenterIds.scoreid);
        }
        void ClickShopBtn()
        {
            ShowShopDialog();
        }
        public void ClickShareBtn()
        {
            // The best score is passed as a function, so it is read when the share UI invokes it
            // rather than when the button is clicked.
            CommonShareUI.inst.ShowShareUI(()=> {
                return PlayerData.inst.GetBestScore();
                },null);
        }

        /// <summary>
        /// Both helpers are created on the first open and reused afterwards. The shop's delegates
        /// are therefore assigned only once.
        /// </summary>
        void ShowShopDialog() {
            if (_hideAndShow == null) {
                _hideAndShow = new FGUIHideAndShow(_uiView);
            }
            if (_shopUI == null) {
                _shopUI = new CommonShopUI(transform);
                _shopUI._GetUnlockSkins = PlayerData.inst.GetUnLockSkins;
                _shopUI._CheckJe = PlayerData.inst.CheckJe;
                _shopUI._GetSelectModelId = PlayerData.inst.GetSelectModelId;
                _shopUI._GetSkinCount = PlayerData.inst.GetSkinCount;
                _shopUI._GetSkinDj = PlayerData.inst.GetSkinDj;
                _shopUI._GetTotalJe = PlayerData.inst.GetTotalJe;
                _shopUI._SetSelectModelId = PlayerData.inst.SetSelectModelId;
                _shopUI._SubJe = PlayerData.inst.SubJe;
                _shopUI._UnLockSkin = PlayerData.inst.UnLockSkin;
                _shopUI.SetItemScale(60);
                _shopUI._randUnlockCallbak = (item) =>
                {
                    Sounds.inst.PlayOneShotSound("shop_buy");
                };
                _shopUI._buySuccessCallbak = (item) =>
                {
                    Sounds.inst.PlayOneShotSound("shop_buy");
                    RefJeUI();
                };
                _shopUI._selectItemSuccessCallbak = (item) =>
                {
                };
                _shopUI._GetSpriteById = (id) =>
                {
                    return SpriteManager.inst.GetSprite("img_" + id);
                };
                // Opening hides the view's children with the gold panel passed in, and closing
                // restores the visibility state recorded at that point.
                _shopUI._closeCallback = () => {
                    _hideAndShow.RestoreLastTimeShowStatus();
                };
                _shopUI._showCallback= () =>
                {
                    _hideAndShow.HideComponentChildren(_goldPanel);
                };
            }
            _shopUI.Show();
        }
        /// <summary>
        /// Credits the earned coins, plays the gold sound, and redraws the coin total and the shop
        /// button state.
        /// </summary>
        void RewardSuccess(int je) {
            PlayerData.inst.AddJe(je);
            Sounds.inst.PlayOneShotSound("UI", "gold");
            RefJeUI();
        }
        public void RefJeUI() {
            // Guarded because RefJeUI is public and may be called before Start has found the text
            // field and the shop button; Start calls it again once both are found.
            if (_goldTxt != null)
            {
                _goldTxt.text = PlayerData.inst.GetTotalJe() + string.Empty;
                UpdateShopBtnStatus();
            }
        }
        /// <summary>
        /// The shop button's c1 controller follows CheckJeUnLockSkinShop and is re-evaluated on
        /// every coin refresh.
        /// </summary>
        void UpdateShopBtnStatus() {
            if (PlayerData.inst.CheckJeUnLockSkinShop())
            {
                _shopBtn.GetController("c1").selectedIndex = 1;
            }
            else {
                _shopBtn.GetController("c1").selectedIndex = 0;
            }
        }
        public void HideUI()
        {
            _uiView.visible = false;
        }
        public void ShowUI()
        {
            // Undoes ShowGoldPanel, which switches off per-object visibility, and then refreshes
            // the score panel.
            _uiView.alpha = 1;
            _uiView.visible = true;
            _uiView.SetVisibleByObject(true);
            UpdateBestScoreAndCombo();
        }
        public void UpdateBestScoreAndCombo()
        {
            // The panel is hidden only when both the last and best scores are 0 or below. For
            // example, a last score of 0 with a best of 12 still shows it.
            int curScore = PlayerData.inst.GetLastScore();
            int bestScore = PlayerData.inst.GetBestScore();
            if (curScore > 0 || bestScore >0)
            {
                _scoreTxt.text = curScore + string.Empty;
                _bestScoreTxt.text = bestScore + string.Empty;
                _scorePanel.visible = true;
            }
            else {
                _scorePanel.visible = false;
            }
        }
        public void ShowGoldPanel()
        {
            // Switches off the view's per-object visibility while keeping the root shown, then
            // enables the gold panel; ShowUI reverses this.
            _uiView.SetVisibleByObject(false);
            _uiView.alpha = 1;
            _uiView.visible = true;

            _goldPanel.visible = true;
        }
        public void HideGoldPanel()
        {
            _goldPanel.visible = false;
        }
        void Update()
        {
            // The reward dialog is updated only while the menu is active.
            if (GameManager.inst.IsMenuUI())
                _rewardDialog.Update();
        }
    }
}
