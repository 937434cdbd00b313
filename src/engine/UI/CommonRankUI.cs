/*
 * Shows a leaderboard dialog backed by a remote score table. Show stores four caller callbacks for
 * the owner's name, best score, object id and name setter, then ShowAndroidRank builds the dialog
 * once, fills the owner panel and starts two coroutine queries: one for the owner's own row and
 * one for the positive scores. Both query callbacks write into shared state (usersList, ownerMap,
 * the panel texts), and RenderListItem draws the list. Renaming goes through SetUserNameDialog,
 * which writes back via the setter and then refreshes panel and list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using engine.utils;
using engine.utils.bmob.utils;
using FairyGUI;
using MiniJSON;
using UnityEngine;

namespace engine.UI
{
	public class CommonRankUI
	{
		/// <summary>
		/// The constructor is private, so every caller shares this object's table name and
		/// callbacks.
		/// </summary>
		public static CommonRankUI inst = new CommonRankUI();

		private GList _rankList;
		private Controller _loadingStatus;
		private GComponent _ownerPanel;
		private GTextField _ownerBestScoreTxt;
		private GButton _updateNameBtn;
		private GTextField _ownerUserName;
		private GGraph _modalBg;

		/// <summary>
		/// Created once by ShowUpdateUserNameDialog; _commonRankUI must be set before showing,
		/// since OnShown and OK reach the owner's name and setter through it.
		/// </summary>
		public class SetUserNameDialog : Window
		{
			private GButton OKBtn;
			private GButton closeBtn;
			private GTextInput input;
			public System.Action callback = null;
			public CommonRankUI _commonRankUI = null;
			
			protected override void OnInit()
			{
				contentPane = UIPackage.CreateObject("UI", "SetUserNameDialog").asCom;
				Center();
				OKBtn = contentPane.GetChild("okBtn").asButton;
				OKBtn.onClick.Add(OK);

				input = contentPane.GetChild("inputTxt").asTextInput;
				closeBtn = contentPane.GetChild("closeBtn").asButton;
				closeBtn.onClick.Add(Close);
				modal = true;
			}

			protected override void OnShown()
			{
				input.text = _commonRankUI._GetOwnerUserName();
			}


			void Close()
			{
				this.Hide();
			}

			/// <summary>
			/// Only a non-empty name reaches the setter, but the callback runs and the window hides
			/// either way.
			/// </summary>
			void OK()
			{
				string name = input.text;
				if (!string.IsNullOrEmpty(name))
				{
					_commonRankUI._SetOwnerUserName(name);
				}

				if (callback != null)
				{
					callback();
				}

				this.Hide();
			}
		}

		public const string E_CloseRankDialog = "E_CloseRankDialog";

		private string _pkgName = "UI";
		private string tableName = "GameScore";

		private GComponent _commonRankDialog;
		
		// bmob
		
		private List<Dictionary<string,object>> usersList = new List<Dictionary<string, object>>();
		/// <summary>
		/// LoadTop100User assigns the very dictionary held in usersList, so an edit here also
		/// changes that row.
		/// </summary>
		private Dictionary<string, object> ownerMap = new Dictionary<string, object>();
		private Func<string> _GetOwnerUserName;
		private Func<int> _GetBestScore;
		private Func<string> _GetObjectId;
		private Action<string> _SetOwnerUserName;

		private CommonRankUI()
		{
		}

		/// <summary>
		/// Returns this for chaining; call it before Show, because both queries read tableName when
		/// they start.
		/// </summary>
		public CommonRankUI SetTableName(string name)
		{
			tableName = name;
			return this;
		}

		/// <summary>
		/// Stores the callbacks and opens the dialog; every later load reads the owner data through
		/// them, so they must not be null.
		/// </summary>
		public void Show(
			Func<string> getOwnerUserName, 
			Func<int> getBestScore,
			Func<string> getObjectId, 
			Action<string> setOwnerUserName)
		{

			_GetOwnerUserName = getOwnerUserName;
			_GetBestScore = getBestScore;
			_GetObjectId = getObjectId;
			_SetOwnerUserName = setOwnerUserName;
			ShowAndroidRank();
		}
		
		private SetUserNameDialog _setUserNameDialog = null;

		void ShowAndroidRank()
		{
			if (_commonRankDialog == null)
			{
				// Registering RankItem for the package's "RankItem" entries makes list items come
				// out as RankItem, so the cast in RenderListItem succeeds.
				UIObjectFactory.SetPackageItemExtension(UIPackage.GetItemURL(_pkgName, "RankItem"), typeof(RankItem));
				
				_commonRankDialog = UIPackage.CreateObject(_pkgName, "Public_RankDialog").asCom;
				_commonRankDialog.Center();
				_commonRankDialog.GetChild("closeBtn").onClick.Add(Close);

				// Sized to the whole root and centred on the dialog, it covers the screen behind
				// it: a 400x300 dialog on a 1280x720 root places it at (-440, -210).
				_modalBg = _commonRankDialog.GetChild("modalBg").asGraph;
				_modalBg.visible = true;
				_modalBg.size = new Vector2(GRoot.inst.width, GRoot.inst.height);
				_modalBg.x = _commonRankDialog.width / 2 - _modalBg.width / 2;
				_modalBg.y = _commonRankDialog.height / 2 - _modalBg.height / 2;
				_modalBg.onClick.Add(Close);

				_rankList = _commonRankDialog.GetChild("rankList").asList;
				_rankList.itemRenderer = RenderListItem;
				_rankList.numItems = 0;

				_loadingStatus = _commonRankDialog.GetController("LoadingStatus");
				_ownerPanel = _commonRankDialog.GetChild("ownerPanel").asCom;
				_updateNameBtn = _ownerPanel.GetChild("updateNameBtn").asButton;
				_updateNameBtn.onClick.Add(ShowUpdateUserNameDialog);
				_ownerUserName = _ownerPanel.GetChild("ownerUserName").asTextField;
				_ownerBestScoreTxt = _ownerPanel.GetChild("ownerBestScoreTxt").asTextField;
				GRoot.inst.AddChild(_commonRankDialog);
			}

			// Page 0 shows while loading; only a successful list query switches to page 1. The
			// local values set here are replaced by LoadOwnerScore if the server has a row.
			_loadingStatus.selectedIndex = 0;
			_ownerUserName.text = _GetOwnerUserName();
			_ownerBestScoreTxt.text = _GetBestScore() + "";

			LoadOwnerScore();
			LoadTop100User();

			_commonRankDialog.visible = true;
		}

		void ShowUpdateUserNameDialog()
		{
			if (_setUserNameDialog == null)
			{
				_setUserNameDialog = new SetUserNameDialog();
				_setUserNameDialog._commonRankUI = this;
				_setUserNameDialog.callback = SetNameCallback;
			}

			_setUserNameDialog.Show();
		}

		void SetNameCallback()
		{
			// Re-reading the getter shows what the setter actually stored; resetting numItems
			// re-renders, so a row shared with ownerMap shows the new name.
			string un = _GetOwnerUserName();
			_ownerUserName.text = un;
			ownerMap["username"] = un;
			_rankList.numItems = usersList.Count;
		}

		/// <summary>
		/// Rank is index plus one; missing "score" or "username" keys show as empty text.
		/// </summary>
		void RenderListItem(int index, GObject obj)
		{
			if (index < usersList.Count)
			{
				RankItem item = obj as RankItem;
				Dictionary<string, object> map = usersList[index];
				string score = string.Empty;
				string uname = string.Empty;
				int rank = index + 1;
				object t;
				if (map.TryGetValue("score", out t))
				{
					score = t.ToString();
				}

				if (map.TryGetValue("username", out t))
				{
					uname = t.ToString();
				}

				item.SetData(rank, uname, score);
			}
		}

		/// <summary>
		/// Keeps letters and digits only, e.g. "a1-b'2 " becomes "a1b2"; null or empty gives an
		/// empty string.
		/// </summary>
		static string SanitizeObjectId(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder(id.Length);
			foreach (char c in id)
			{
				if (char.IsLetterOrDigit(c))
				{
					sb.Append(c);
				}
			}

			return sb.ToString();
		}

		void LoadOwnerScore()
		{
			string objId = _GetObjectId();
			if (LG.Debug)
			{
				Debug.Log("objectid:" + objId + ",tableName:" + tableName);
			}

			string safeObjId = SanitizeObjectId(objId);
			GameEngine.inst.StartCoroutine(BmobUtils.Sql("select username,score from " + tableName + " where objectId='" + safeObjId + "'", string.Empty, ((txt, err) =>
			{
				if (LG.Debug)
				{
					LG.i("LoadOwnerUser:" + txt);
				}

				// An empty reply or empty results leave the panel as it is.
				if (!string.IsNullOrEmpty(txt))
				{
					Dictionary<string, object> map = Json.Deserialize(txt) as Dictionary<string, object>;
					List<object> list = map["results"] as List<object>;
					if (list.Count > 0)
					{
						Dictionary<string, object> objMap = list[0] as Dictionary<string, object>;
						_ownerBestScoreTxt.text = string.Format("{0}", objMap["score"]);
						_ownerUserName.text = string.Format("{0}", objMap["username"]);
					}
				}
			})));
		}

		void LoadTop100User()
		{
			// Clearing before the request keeps stale rows hidden while it runs.
			usersList.Clear();
			_rankList.numItems = 0;

			// Only rows with score above 0, ordered by score ("-" for highest first) and then
			// username.
			GameEngine.inst.StartCoroutine(BmobUtils.Find(tableName, "{\"score\":{\"$gt\":0}}",
				"order=-score,username&count=100", ((txt, err) =>
			{
				if (LG.Debug)
				{
					LG.i("LoadScore Find...begin." + txt);
				}

				// On error no rows are added and LoadingStatus stays on page 0.
				if (string.IsNullOrEmpty(err))
				{
					Dictionary<string, object> map = Json.Deserialize(txt) as Dictionary<string, object>;
					List<object> list = map["results"] as List<object>;
					for (int i = 0; i < list.Count; i++)
					{
						Dictionary<string, object> objMap = list[i] as Dictionary<string, object>;
						usersList.Add(objMap);
						string objId = objMap["objectId"] + string.Empty;
						if (_GetObjectId().Trim() == objId)
						{
							ownerMap = objMap;
						}
					}

					_rankList.numItems = usersList.Count;
					_loadingStatus.selectedIndex = 1;
				}
			})));
		}

		/// <summary>
		/// Hides rather than destroys, so the next Show reuses the dialog.
		/// </summary>
		void Close()
		{
			usersList.Clear();
			_commonRankDialog.visible = false;
			G.SendEvent(E_CloseRankDialog, 1);
		}
	}
}
