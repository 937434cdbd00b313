// Stand-in for Google Play Games (a sign-in and game service; a plain stand-in): Activate makes it
// Social.Active, the local user signs in as the machine's user, scores and progress are kept in
// memory, and the leaderboard and achievements screens print what they hold.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public string userName { get { return authenticated ? Environment.UserName : string.Empty; } }
            public string id { get { return authenticated ? "g" + (uint)Environment.UserName.GetHashCode() : string.Empty; } }
            public bool underage { get { return false; } }
            public Texture2D image { get { return null; } }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        private readonly LocalUser _user = new LocalUser();
        private readonly Dictionary<string, long> _scores = new Dictionary<string, long>();
        private readonly Dictionary<string, double> _progress = new Dictionary<string, double>();

        public static PlayGamesPlatform Instance { get; private set; }

        public static PlayGamesPlatform Activate()
        {
            if (Instance == null) Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return _user; } }

        /// <summary>A leaderboard keeps the player's best score.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (_user.authenticated && (!_scores.TryGetValue(board, out long best) || score > best)) _scores[board] = score;
            callback(_user.authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_user.authenticated) _progress[achievementID] = progress;
            callback(_user.authenticated);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("[Play Games] achievements:");
            foreach (var p in _progress) Debug.Log("[Play Games]   " + p.Key + " " + p.Value + "%");
        }

        public void ShowLeaderboardUI()
        {
            foreach (string board in _scores.Keys) ShowLeaderboardUI(board);
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Debug.Log("[Play Games] leaderboard " + leaderboardId + ":");
            if (_scores.TryGetValue(leaderboardId, out long score)) Debug.Log("[Play Games]   1. " + _user.userName + " " + score);
        }

        public void SignOut() { _user.authenticated = false; }
    }
}

namespace GooglePlayGames.BasicApi
{
    // The scripts name this namespace and use none of its types.
    internal static class Namespace { }
}
