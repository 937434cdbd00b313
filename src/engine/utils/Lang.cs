namespace engine.utils {
	using FairyGUI;
	using UnityEngine;

	public static class Lang {
		/// <summary>
		/// The device language as a two-letter code, "en" for one the game does not name.
		/// </summary>
		public static string GetNowLanguage() {
			switch (Application.systemLanguage) {
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
				case SystemLanguage.ChineseTraditional:
					return "zh";
				case SystemLanguage.French: return "fr";
				case SystemLanguage.German: return "de";
				case SystemLanguage.Japanese: return "ja";
				case SystemLanguage.Korean: return "ko";
				case SystemLanguage.Portuguese: return "pt";
				case SystemLanguage.Russian: return "ru";
				case SystemLanguage.Spanish: return "es";
				default: return "en";
			}
		}

		/// <summary>
		/// Shows the package image name_language, such as Logo_zh, or name when there is none.
		/// </summary>
		public static void SetLangImage(GLoader loader, string name) {
			loader.url = UIPackage.GetItemURL("UI", name + "_" + GetNowLanguage()) ?? UIPackage.GetItemURL("UI", name);
		}
	}
}
