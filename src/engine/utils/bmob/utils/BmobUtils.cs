namespace engine.utils.bmob.utils {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Assets.Scripts.Framework.Utils;
	using UnityEngine.Networking;

	/// <summary>
	/// Queries of the Bmob backend's REST API, as coroutines. The callback gets the answer's text and
	/// a null error, or a null text and the error. Address and keys come from RunConfig's [Bmob].
	/// </summary>
	public static class BmobUtils {
		/// <summary>
		/// A BQL query; each ? in it is bound from values, a JSON array.
		/// </summary>
		public static IEnumerator Sql(string bql, string values, Action<string, string> callback) {
			string path = "/1/cloudQuery?bql=" + Uri.EscapeDataString(bql);
			if (!string.IsNullOrEmpty(values)) {
				path += "&values=" + Uri.EscapeDataString(values);
			}
			return Get(path, callback);
		}

		/// <summary>
		/// The rows of a table that match whereJson; query adds parameters such as order and limit.
		/// </summary>
		public static IEnumerator Find(string table, string whereJson, string query, Action<string, string> callback) {
			string path = "/1/classes/" + table + "?where=" + Uri.EscapeDataString(whereJson);
			if (!string.IsNullOrEmpty(query)) {
				path += "&" + query;
			}
			return Get(path, callback);
		}

		static IEnumerator Get(string path, Action<string, string> callback) {
			Dictionary<string, string> config = ConfigManager.inst.ini.GetSectionName("Bmob");
			using (UnityWebRequest request = UnityWebRequest.Get(config["Url"].TrimEnd('/') + path)) {
				request.SetRequestHeader("X-Bmob-Application-Id", config["AppId"]);
				request.SetRequestHeader("X-Bmob-REST-API-Key", config["RestKey"]);
				yield return request.SendWebRequest();
				if (request.error != null) {
					callback(null, request.error);
				}
				else {
					callback(request.downloadHandler.text, null);
				}
			}
		}
	}
}
