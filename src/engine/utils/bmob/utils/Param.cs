namespace engine.utils.bmob.utils {
	using System.Collections.Generic;
	using MiniJSON;
	using UnityEngine;

	/// <summary>
	/// Online parameters, the name and value rows of the backend's Params table. They are asked for
	/// once, at the first GetParams, and kept in PlayerPrefs; until they arrive, the ones kept at an
	/// earlier start are given, and with none kept, or for a name the table lacks, the caller's
	/// default.
	/// </summary>
	public class Param {
		public static Param inst = new Param();

		private const string ParamsKey = "Params";

		private readonly Dictionary<string, string> _params = new Dictionary<string, string>();
		private bool _isRequested;

		private Param() {
			if (PlayerPrefs.HasKey(ParamsKey)) {
				Read(PlayerPrefs.GetString(ParamsKey));
			}
		}

		public string GetParams(string key, string defaultValue) {
			if (!_isRequested) {
				_isRequested = true;
				GameEngine.inst.StartCoroutine(BmobUtils.Find("Params", "{}", string.Empty, OnLoaded));
			}

			string value;
			return _params.TryGetValue(key, out value) ? value : defaultValue;
		}

		void OnLoaded(string txt, string err) {
			if (err != null) {
				LG.i("Param load error:" + err);
				return;
			}

			PlayerPrefs.SetString(ParamsKey, txt);
			_params.Clear();
			Read(txt);
		}

		void Read(string txt) {
			Dictionary<string, object> map = Json.Deserialize(txt) as Dictionary<string, object>;
			foreach (object row in map["results"] as List<object>) {
				Dictionary<string, object> param = row as Dictionary<string, object>;
				_params[param["name"] + string.Empty] = param["value"] + string.Empty;
			}
		}
	}
}
