/*
 * Wraps Unity's Social API with Google Play Games as the active platform, exposing sign-in,
 * profile data, score and achievement reporting, and the platform UIs. Login starts authentication
 * and stores the caller's callback. LoginCallback then caches the profile image, sends a login
 * event and calls that callback. Most other members first check Social.localUser.authenticated and
 * do nothing when no user is signed in. Results of score and progress reports are only logged.
 */
namespace engine.GameCenter {
    using engine.utils;
    using GooglePlayGames;
    using GooglePlayGames.BasicApi;
    using System;
    using UnityEngine;
    using UnityEngine.SocialPlatforms;

    public class GooglePlayGameCenterManager : IGameCenter {

        /// <summary>
        /// Holds the result of the latest authentication callback; IsLogin and the other members
        /// check Social.localUser.authenticated instead.
        /// </summary>
        private bool _isLoginSuccess = false;
        private Action<bool, string> _loginSuccessCallback;
        /// <summary>
        /// Set from Social.localUser.image on each successful login; GetUserImage returns it only
        /// while the user is authenticated.
        /// </summary>
        private Texture2D _userImageTexture2D;

        public GooglePlayGameCenterManager() {
            // Activating here makes Play Games the Social.Active platform, so every Social call in
            // this class is routed to Google Play.
            PlayGamesPlatform.Activate();
        }

        public bool IsLogin {
            get {
                return Social.localUser.authenticated;
            }
        }

        public Texture2D GetUserImage() {
            if (Social.localUser.authenticated) {
                return _userImageTexture2D;
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string, never null, when no user is signed in.
        /// </summary>
        public string GetUserName() {
            string userName = string.Empty; 
            if (Social.localUser.authenticated) {
                userName = Social.localUser.userName;
            }

            return userName;
        }

        public void Login(Action<bool, string> loginSuccessCallback = null) {
            // The stored callback is replaced on every call, even when already authenticated; in
            // that case no authentication starts and the callback is not invoked here.
            _loginSuccessCallback = loginSuccessCallback;
            if (!Social.localUser.authenticated) {
                Social.localUser.Authenticate(LoginCallback);
            }
        }

        private void LoginCallback(bool success) {
            _isLoginSuccess = success;
            if (LG.Debug) {
                Debug.Log("GameCenter Login " + success);
            }

            // The callback runs only on success; a failed sign-in is logged when debugging and
            // otherwise ignored.
            if (success) {
                if (LG.Debug) {
                    string info = "UserName:" + Social.localUser.userName + "\nUser ID:" + Social.localUser.id + " \nIsUnderage: " + Social.localUser.underage + "\nImage:" + Social.localUser.image;
                    Debug.Log(info);
                }

                _userImageTexture2D = Social.localUser.image;
                G.SendEvent("E_Login_GameCenter_Success", 1);

                if (_loginSuccessCallback != null) {
                    _loginSuccessCallback(success, Social.localUser.userName);
                }
            }
        }

        public void ReportScore(string id, int score) {
            if (LG.Debug) {
                Debug.Log("ReportScore id:" + id + ",score:" + score);
            }
            // When no user is signed in, the score is dropped without any callback or error.
            if (Social.localUser.authenticated) {
                Social.ReportScore(score, id, HandleScoreReported);
            }
        }

        private void HandleScoreReported(bool success) {
            if (LG.Debug) {
                Debug.Log("IOS PostScore: success = " + success);
            }
        }


        public void ReportProgress(string achievementId, double progress) {
            if (LG.Debug) {
                Debug.Log("ReportProgress " + achievementId + "," + progress);
            }
            // As with scores, progress is not queued or reported when no user is signed in.
            if (Social.localUser.authenticated) {
                // report achievement
                Social.ReportProgress(achievementId, progress, HandleProgressReported);
            }
        }

        private void HandleProgressReported(bool success) {
            if (LG.Debug) {
                Debug.Log("*** HandleProgressReported: success = " + success);
            }
        }

        public void ShowAchievements() {
            if (Social.localUser.authenticated) {
                Social.ShowAchievementsUI();
            }
        }

        public void ShowLeaderboard(string id = "") {
            if (Social.localUser.authenticated) {
                // The default empty id shows the generic leaderboard UI, while any other id opens
                // that single leaderboard through the Play Games instance.
                if (id == string.Empty) {
                    Social.ShowLeaderboardUI();
                }
                else {
                    PlayGamesPlatform.Instance.ShowLeaderboardUI(id);
                }
            }
        }

        public void SignOut() {
            if (LG.Debug) {
                Debug.Log("GooglePlay GameCenter SignOut.");
            }
            (Social.Active as PlayGamesPlatform).SignOut();
        }
    }
}
