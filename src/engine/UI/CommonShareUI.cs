/*
 * Shares the game with a score-bearing text and an image. ShowShareUI reads the score, renders the
 * package's share component, captures it to _screenSavePath and hands text and file to
 * AppConfig.ShareApp; without that component it falls back to Share, which uses a preset texture
 * or the text alone. GetShareTxt builds the text for the current language.
 */
using System;
using System.Collections.Generic;
using engine.utils;
using Assets.Scripts.Framework.UI;
using Assets.Scripts.Framework.Utils;
using FairyGUI;
using UnityEngine;

namespace engine.UI
{
	public class CommonShareUI
	{
		public static CommonShareUI inst = new CommonShareUI();

		private NTexture _shareNTexture = null;
		private GComponent _sharePhotoCom = null;
		private int _score = 0;
		private string _screenSavePath = Application.persistentDataPath + "/share.png";
		private string _defaultTxt = "Share a super fun game!";
		private string _pkgName = "UI";
		
		private CommonShareUI()
		{
		}

		/// <summary>
		/// 设置图片存储的地址
		/// </summary>
		/// <param name="path"></param>
		public void SetScreenSavePath(string path)
		{
			this._screenSavePath = path;
		}
		
		public void SetPkgName(string pkgName)
		{
			_pkgName = pkgName;
		}
		
		public void SetDefaultTxt(string txt)
		{
			_defaultTxt = txt;
		}
		
		public void SetShareNTexture(NTexture tex)
		{
			_shareNTexture = tex;
		}
		
		/// <param name="clickShareCallback">点击分享时触发的回调，一般返回玩家的游戏分数</param>
		/// <param name="iniComCallback">当组件创建时给出回调方便对组件进行处理</param>
		public void ShowShareUI(Func<int> clickShareCallback, Action<GComponent> iniComCallback = null)
		{
			_score = 0;
			if(clickShareCallback != null)
			{
				_score = clickShareCallback();
			}

			string url = UIPackage.GetItemURL(_pkgName, "Public_SharePhoto");
			if (!string.IsNullOrEmpty(url))
			{
				if (_sharePhotoCom == null)
				{
					_sharePhotoCom = UIPackage.CreateObject(_pkgName, "Public_SharePhoto").asCom;
					// Added to the root at -10000,-10000, outside the visible area.
					_sharePhotoCom.SetXY(-10000f, -10000f);
				}
				GRoot.inst.AddChild(_sharePhotoCom);
				
				if (LG.Debug)
				{
					Debug.Log("sreenPath:" + _screenSavePath);
				}

				GObject txtObj = _sharePhotoCom.GetChild("txt");
				if (txtObj != null)
				{
					txtObj.text = "" + _score;
				}

				if (iniComCallback != null)
				{
					iniComCallback(_sharePhotoCom);
				}

				FGUIUtils.StartFGUISaveScreenshot(_sharePhotoCom, _screenSavePath, () =>
				{
					_sharePhotoCom.RemoveFromParent();
					
					AppConfig.ShareApp(GetShareTxt(), _screenSavePath);
				});
			}
			else
			{
				this.Share();
			}
		}

		string GetShareTxt()
		{
			string lang = Lang.GetNowLanguage();
			Dictionary<string, string> map = ConfigManager.inst.ini.GetSectionName("ShareString");
			string txt;
			if (!map.TryGetValue(lang, out txt))
			{
				if (!map.TryGetValue("en", out txt))
				{
					txt = _defaultTxt;
				}
			}

			if (string.IsNullOrEmpty(txt))
			{
				txt = _defaultTxt;
			}

			txt = string.Format(txt, _score);
			if (LG.Debug)
			{
				Debug.Log(txt);
			}

			return txt;
		}
		
		void Share()
		{
			// Without a live texture the share goes out with an empty path, text only.
			if (this._shareNTexture != null && !this._shareNTexture.disposed)
			{
				Texture2D texture = (Texture2D) this._shareNTexture.nativeTexture;
				byte[] bs = texture.EncodeToJPG(100);
				System.IO.File.WriteAllBytes(_screenSavePath, bs);

				AppConfig.ShareApp(GetShareTxt(), _screenSavePath);
			}
			else
			{
				AppConfig.ShareApp(GetShareTxt(), string.Empty);
			}
		}
	}
}
