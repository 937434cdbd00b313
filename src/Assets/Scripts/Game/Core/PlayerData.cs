using System;
using UnityEngine;

namespace Assets.Scripts.Game.Core
{
    /// <summary>
    /// The player's saved data (coins, scores, skins; kept in PlayerPrefs) and the current run's
    /// score and combo.
    /// </summary>
    public class PlayerData
    {
        public static PlayerData inst = new PlayerData();

        private const int SkinCount = 40;
        private const string BestScoreKey = "bestScore";
        private const string LastScoreKey = "lastScore";
        private const string JeKey = "je";
        private const string UnLockSkinsKey = "unlockSkins";
        private const string SelectModelIdKey = "selectModelId";

        public Action<int> onScoreUpdate;

        private bool _isInit;
        private int _score;
        private int _nowMaxComboCnt;
        private int _bestScore;
        private int _lastScore;
        private int _je;
        private string _unlockSkins;
        private int _selectModelId;

        /// <summary>
        /// Loads the saved data the first time; later calls do nothing. Skin 1 is owned and selected
        /// at first.
        /// </summary>
        public void InitOnce()
        {
            if (_isInit)
            {
                return;
            }

            _isInit = true;
            _bestScore = PlayerPrefs.GetInt(BestScoreKey, 0);
            _lastScore = PlayerPrefs.GetInt(LastScoreKey, 0);
            _je = PlayerPrefs.GetInt(JeKey, 0);
            _unlockSkins = PlayerPrefs.GetString(UnLockSkinsKey, ",1,");
            _selectModelId = PlayerPrefs.GetInt(SelectModelIdKey, 1);
        }

        /// <summary>
        /// A new run: score and combo back to 0.
        /// </summary>
        public void ResetScore()
        {
            _score = 0;
            _nowMaxComboCnt = 0;
            UpdateScore();
        }

        public void AddScore(int score)
        {
            _score += score;
            UpdateScore();
        }

        private void UpdateScore()
        {
            if (onScoreUpdate != null)
            {
                onScoreUpdate(_score);
            }
        }

        public int GetScore()
        {
            return _score;
        }

        public int GetBestScore()
        {
            return _bestScore;
        }

        /// <summary>
        /// Keeps the score as the best when it is higher.
        /// </summary>
        public void SetMaxScore(int score)
        {
            if (score > _bestScore)
            {
                _bestScore = score;
                PlayerPrefs.SetInt(BestScoreKey, score);
            }
        }

        public int GetLastScore()
        {
            return _lastScore;
        }

        public void SetLastScore(int score)
        {
            _lastScore = score;
            PlayerPrefs.SetInt(LastScoreKey, score);
        }

        public int GetNowMaxComboCnt()
        {
            return _nowMaxComboCnt;
        }

        /// <summary>
        /// The run's current combo; the run keeps the highest.
        /// </summary>
        public void SetComboCnt(int comboCnt)
        {
            _nowMaxComboCnt = Math.Max(_nowMaxComboCnt, comboCnt);
        }

        public void AddJe(int je)
        {
            _je += je;
            PlayerPrefs.SetInt(JeKey, _je);
        }

        public void SubJe(int je)
        {
            AddJe(-je);
        }

        public int GetTotalJe()
        {
            return _je;
        }

        public bool CheckJe(int price)
        {
            return _je >= price;
        }

        public int GetSkinCount()
        {
            return SkinCount;
        }

        /// <summary>
        /// 100 coins for skins 1 to 10, 200 for 11 to 20, and so on.
        /// </summary>
        public int GetSkinDj(int id)
        {
            return ((id - 1) / 10 + 1) * 100;
        }

        /// <summary>
        /// The unlocked skin ids between commas, such as ",1,4,".
        /// </summary>
        public string GetUnLockSkins()
        {
            return _unlockSkins;
        }

        public void UnLockSkin(int id)
        {
            if (_unlockSkins.IndexOf("," + id + ",") == -1)
            {
                _unlockSkins += id + ",";
                PlayerPrefs.SetString(UnLockSkinsKey, _unlockSkins);
            }
        }

        public int GetSelectModelId()
        {
            return _selectModelId;
        }

        public void SetSelectModelId(int id)
        {
            _selectModelId = id;
            PlayerPrefs.SetInt(SelectModelIdKey, id);
        }

        /// <summary>
        /// True when the coins pay for some skin that is still locked.
        /// </summary>
        public bool CheckJeUnLockSkinShop()
        {
            for (int id = 1; id <= SkinCount; id++)
            {
                if (_unlockSkins.IndexOf("," + id + ",") == -1 && CheckJe(GetSkinDj(id)))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
