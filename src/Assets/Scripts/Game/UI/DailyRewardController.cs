using System;
using UnityEngine;

namespace Assets.Scripts.Game.UI
{
    /// <summary>
    /// The free-coin timer. The time of the next reward is saved; until it comes, each update tells
    /// the time left as "mm:ss", and after it, that the reward is ready.
    /// </summary>
    public class DailyRewardController
    {
        private const string NextRewardTimeKey = "nextRewardTime";

        public int rewardIntervalMinutes;

        private int _rewardCoinValueMin;
        private int _rewardCoinValueMax;
        private Action<string> _waitingAction;
        private Action _readyAction;

        public void SetMinMaxRewardCoinValue(int min, int max)
        {
            _rewardCoinValueMin = min;
            _rewardCoinValueMax = max;
        }

        public void SetUpdateTimeAction(Action<string> waitingAction, Action readyAction)
        {
            _waitingAction = waitingAction;
            _readyAction = readyAction;
        }

        /// <summary>
        /// From min to max, both included.
        /// </summary>
        public int GetRandomRewardCoins()
        {
            return UnityEngine.Random.Range(_rewardCoinValueMin, _rewardCoinValueMax + 1);
        }

        public void ResetNextRewardTime()
        {
            long next = DateTime.UtcNow.AddMinutes(rewardIntervalMinutes).Ticks;
            PlayerPrefs.SetString(NextRewardTimeKey, next.ToString());
        }

        public void UpdateTime()
        {
            long next = long.Parse(PlayerPrefs.GetString(NextRewardTimeKey, "0"));
            TimeSpan left = new DateTime(next, DateTimeKind.Utc) - DateTime.UtcNow;
            if (left > TimeSpan.Zero)
            {
                _waitingAction(string.Format("{0:00}:{1:00}", (int)left.TotalMinutes, left.Seconds));
            }
            else
            {
                _readyAction();
            }
        }
    }
}
