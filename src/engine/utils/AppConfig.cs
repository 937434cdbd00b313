namespace engine.utils {
	using System;
	using System.Collections.Generic;
	using Assets.Scripts.Framework.Utils;
	using DeviceServices;
	using engine.GameCenter;
	using UnityEngine;

	/// <summary>
	/// The app's links to the device: Play Games sign-in, the store's rate prompt and pages, the
	/// share sheet and the back key. Store ids come from RunConfig's [Store] section.
	/// </summary>
	public static class AppConfig {
		private const string StoreAppUrl = "https://play.google.com/store/apps/details?id=";
		private const string StoreDeveloperUrl = "https://play.google.com/store/apps/dev?id=";

		private static Dictionary<string, string> Store {
			get { return ConfigManager.inst.ini.GetSectionName("Store"); }
		}

		public static void LoginGameCenter(Action<bool, string> loginSuccessCallback) {
			GameCenterManager.Init();
			GameCenterManager.gameCenter.Login(loginSuccessCallback);
		}

		public static void ShowRateDialog() {
			StoreReview.RequestReview(Store["AppId"]);
		}

		/// <summary>
		/// This app's store page.
		/// </summary>
		public static void Ding() {
			Application.OpenURL(StoreAppUrl + Store["AppId"]);
		}

		/// <summary>
		/// The maker's page with all its apps.
		/// </summary>
		public static void ShowAllApp() {
			Application.OpenURL(StoreDeveloperUrl + Store["DeveloperId"]);
		}

		public static void ShareApp(string text, string imagePath) {
			ShareSheet.Share(text, imagePath);
		}

		/// <summary>
		/// The back key quits the app whenever canExit answers true.
		/// </summary>
		public static void AddAndroidOneKeyDownExitApp(GameObject go, Func<bool> canExit) {
			go.AddComponent<BackKeyExitApp>()._canExit = canExit;
		}

		private class BackKeyExitApp : MonoBehaviour {
			internal Func<bool> _canExit;

			void Update() {
				if (Input.GetKeyDown(KeyCode.Escape) && _canExit()) {
					Application.Quit();
				}
			}
		}
	}
}
