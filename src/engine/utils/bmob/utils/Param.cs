namespace engine.utils.bmob.utils {
	using System.Collections.Generic;
	using MiniJSON;

	/// <summary>
	/// Online parameters, the name and value rows of the backend's Params table. They are asked for
	/// once, at the first GetParams; until they arrive, and for a name the table lacks, the caller's
	/// default is given.
	/// </summary>
	public class Param {
		public static Param inst = new Param();

		private readonly Dictionary<string, string> _params = new Dictionary<string, string>();
		private bool _isRequested;

		private Param() {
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

			Dictionary<string, object> map = Json.Deserialize(txt) as Dictionary<string, object>;
			foreach (object row in map["results"] as List<object>) {
				Dictionary<string, object> param = row as Dictionary<string, object>;
				_params[param["name"] + string.Empty] = param["value"] + string.Empty;
			}
		}
	}
}
