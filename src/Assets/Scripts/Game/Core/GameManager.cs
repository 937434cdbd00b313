using Assets.Scripts.Game.UI;
using engine.GameCenter;
using UnityEngine;

namespace Assets.Scripts.Game.Core
{
    /// <summary>
    /// Moves the game between the menu and a run: start, revive, pause, replay, game over and home.
    /// </summary>
    public class GameManager
    {
        public static GameManager inst = new GameManager();

        /// <summary>
        /// On at the start of a run, until the new-best banner has shown once.
        /// </summary>
        public bool _isStartGameNewScoreTip;

        private bool _isMenuUI;
        private bool _isTimeMode;

        public void SetMenuUI()
        {
            _isMenuUI = true;
        }

        public bool IsMenuUI()
        {
            return _isMenuUI;
        }

        public void SetTimeMode()
        {
            _isTimeMode = true;
        }

        public void SetJdMode()
        {
            _isTimeMode = false;
        }

        public bool IsTimeMode()
        {
            return _isTimeMode;
        }

        public void DoStartGame()
        {
            _isMenuUI = false;
            Time.timeScale = 1;
            PlayerData.inst.ResetScore();
            _isStartGameNewScoreTip = true;
            MenuUI.inst.HideUI();
            MainUI.inst.ShowUI();
            MainUI.inst.ShowTapShootTips();
        }

        /// <summary>
        /// Saves the run's score as the last and, when higher, the best, reports it to Play Games and
        /// shows the game-over dialog.
        /// </summary>
        public void ShowGameOverDialog(bool isClickCloseBtn)
        {
            int score = PlayerData.inst.GetScore();
            PlayerData.inst.SetLastScore(score);
            PlayerData.inst.SetMaxScore(score);
            GameCenterManager.gameCenter.ReportScore(GameCenterIds.scoreid, score);
            MainUI.inst.ShowGameOverDialog(isClickCloseBtn);
        }

        /// <summary>
        /// Revived: the run goes on with its score, from a tap.
        /// </summary>
        public void FHGame()
        {
            Time.timeScale = 1;
            MainUI.inst.ShowTapShootTips();
        }

        /// <summary>
        /// Continues after the pause.
        /// </summary>
        public void JxGame()
        {
            MainUI.inst.HidePauseDialog();
            Time.timeScale = 1;
        }

        public void ReplayGame()
        {
            MainUI.inst.HidePauseDialog();
            MainUI.inst.HideGameOverDialog();
            DoStartGame();
        }

        public void GoHome()
        {
            Time.timeScale = 1;
            MainUI.inst.HideUI();
            MenuUI.inst.ShowUI();
            SetMenuUI();
        }
    }
}
