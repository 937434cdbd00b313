/*
 * Creates one shared Google Play game-service wrapper on first Init; later calls keep it, and
 * gameCenter stays null until then.
 */
namespace engine.GameCenter {
    using UnityEngine;

    public static class GameCenterManager {
        public static IGameCenter gameCenter;

        private static bool _isInit = false;

        public static void Init() {
            if (_isInit) {
                return;
            }

            _isInit = true;
            gameCenter = new GooglePlayGameCenterManager();   
        }
    }
}
