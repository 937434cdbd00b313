namespace engine.Ad {
	using System;
	using System.Collections.Generic;
	using Assets.Scripts.Framework.Utils;
	using DeviceServices;
	using engine.utils;
	using engine.utils.bmob.utils;

	public enum AdAlign {
		Top,
		Bottom
	}

	/// <summary>
	/// The ads, over the ad network's service. Interstitials and house ads show at the chance in
	/// percent that an online parameter gives, none while it is missing.
	/// </summary>
	public static class AdManager {
		public static bool IsLoadedRewardedVideo() {
			return Ads.IsRewardedVideoLoaded();
		}

		/// <summary>
		/// onFinish runs when the video was watched to the end, onNotFinish when it was not.
		/// </summary>
		public static void ShowRewardedVideo(Action onFinish, Action onNotFinish) {
			Ads.ShowRewardedVideo(finished => {
				Action action = finished ? onFinish : onNotFinish;
				if (action != null) {
					action();
				}
			});
		}

		public static void ShowDialog(string paramKey) {
			if (IsChance(paramKey)) {
				Ads.ShowInterstitial();
			}
		}

		/// <summary>
		/// Shows the banner only while the parameter is "1".
		/// </summary>
		public static void ShowBanner(AdAlign align, string paramKey) {
			if (Param.inst.GetParams(paramKey, "0") == "1") {
				Ads.ShowBanner(align.ToString());
			}
		}

		/// <summary>
		/// onClose runs after a house ad that was shown.
		/// </summary>
		public static void ShowOwnerAdDialog(string paramKey, Action onClose) {
			if (IsChance(paramKey)) {
				Ads.ShowHouseAd(AdOwnerApp.GetRandApp());
				if (onClose != null) {
					onClose();
				}
			}
		}

		internal static bool IsChance(string paramKey) {
			return UnityEngine.Random.Range(0, 100) < G.Str2Int(Param.inst.GetParams(paramKey, "0"), 0);
		}
	}

	/// <summary>
	/// House ads for the maker's other apps, listed in RunConfig's [Store] OwnerApps.
	/// </summary>
	public static class AdOwnerApp {
		/// <summary>
		/// An empty key shows one every time; another key at the chance its parameter gives.
		/// </summary>
		public static void ShowRandAppDialog(string paramKey) {
			if (paramKey == string.Empty || AdManager.IsChance(paramKey)) {
				Ads.ShowHouseAd(GetRandApp());
			}
		}

		internal static string GetRandApp() {
			Dictionary<string, string> store = ConfigManager.inst.ini.GetSectionName("Store");
			List<string> apps = new List<string>(store["OwnerApps"].Split(','));
			apps.Remove(store["AppId"]);
			return apps[UnityEngine.Random.Range(0, apps.Count)];
		}
	}
}
