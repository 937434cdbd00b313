/*
 * Declares the sign-in, player name and picture, score, achievement and leaderboard calls a
 * game-center backend offers, and names the score leaderboard's id from GPGSIds.leaderboard_score.
 */
namespace engine.GameCenter {
    using System;
    using UnityEngine;

    public interface IGameCenter {
        bool IsLogin { get; }
        Texture2D GetUserImage();
        string GetUserName();
        void Login(Action<bool, string> loginSuccessCallback = null);
        void ReportScore(string id, int score);
        void ReportProgress(string achievementId, double progress);
        void ShowAchievements();
        void ShowLeaderboard(string id = "");
        void SignOut();
    }

    public static class GameCenterIds {
        public const string scoreid = GPGSIds.leaderboard_score;
    }
}
