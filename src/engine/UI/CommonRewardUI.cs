/*
 * Drives a timed free-coin reward button. The constructor gives a DailyRewardController the
 * interval, the coin range and two handlers: NoCanRewardAction shows the countdown and locks the
 * button, CanRewardAction shows the ready text, unlocks it and plays its first transition. Update
 * only forwards to the controller and must be called by the owner. Show, allowed only when ready,
 * opens the coin dialog, rolls a reward, restarts the countdown and flies pooled coin icons to the
 * target before paying out.
 */
using System;
using DG.Tweening;
using engine.Ad;
using FairyGUI;
using UnityEngine;

namespace engine.UI
{
	public class CommonRewardUI
	{
		private Assets.Scripts.Game.UI.DailyRewardController _rewardController;

		/// <summary>
		/// Set only by the two handlers; Show returns at once while it is false.
		/// </summary>
		private bool enableUseFreeJlCoins = false;

		private Color _coinsWaitTimeTxtReadyColor = Color.red;
		private Color _coinsWaitTimeTxtColor = new Color(1f, 0.6f, 0f);
		
		private GTextField _coinsWaitTimeTxt;
		
		private string _coinsWaitTimeReadyTxt = "READY!";

		private GButton _jljeBtn;
		//每日赠送的flag图标也要转
		private GObject _jljeBtnIcon;

		//每日按钮去显示的动画的位置
		private Vector2 _showJlDialogMoveTargetPosition;

		private GObjectPool _pool;

		private Action<int> _rewardCoinSuccessCallbak;

		private Action<string> _noCanRewardAction;
		
		private Action _canRewardAction;

		public CommonRewardUI(GameObject gameObject,
			GButton jljeBtn,
			GTextField coinsWaitTimeTxt,
			int intervalMinutes,
			int rewardCoinValueMin,
			int rewardCoinValueMax,
			Action<int> rewardCoinSuccessCallbak)
		{
			_pool = new GObjectPool(gameObject.transform);
			_jljeBtn = jljeBtn;
			_jljeBtnIcon = _jljeBtn.GetChild("icon");
			_coinsWaitTimeTxt = coinsWaitTimeTxt;
			_rewardController =
				new Assets.Scripts.Game.UI.DailyRewardController
				{
					rewardIntervalMinutes = intervalMinutes
				};
			_rewardController.SetMinMaxRewardCoinValue(rewardCoinValueMin, rewardCoinValueMax);
			_rewardController.SetUpdateTimeAction(NoCanRewardAction, CanRewardAction);
			this._rewardCoinSuccessCallbak = rewardCoinSuccessCallbak;
		}

		private string _pkgName = "UI";

		public void SetPkgName(string pkgName)
		{
			_pkgName = pkgName;
		}

		public void SetNoCanAndCanRewardAction(Action<string> noCanAction, Action canAction)
		{
			_noCanRewardAction = noCanAction;
			_canRewardAction = canAction;
		}

		private void CanRewardAction()
		{
			_coinsWaitTimeTxt.text = _coinsWaitTimeReadyTxt;
			_coinsWaitTimeTxt.color = _coinsWaitTimeTxtReadyColor;
			enableUseFreeJlCoins = true;
			_jljeBtn.touchable = true;
			Transition t = _jljeBtn.GetTransitionAt(0);
			if (!t.playing)
			{
				t.Play();
			}

			if (_canRewardAction != null)
			{
				_canRewardAction();
			}
		}

		private void NoCanRewardAction(string timeTxt)
		{
			_coinsWaitTimeTxt.color = _coinsWaitTimeTxtColor;
			_coinsWaitTimeTxt.visible = true;
			_coinsWaitTimeTxt.text = timeTxt;
			_jljeBtn.touchable = false;
			enableUseFreeJlCoins = false;
			if (_noCanRewardAction != null)
			{
				_noCanRewardAction(timeTxt);
			}
		}

		public void SetCoinsWaitTimeTxtColorAndReadyTxt(string readyTxt, Color readyTxtColor, Color waitTxtColor)
		{
			_coinsWaitTimeReadyTxt = readyTxt;
			_coinsWaitTimeTxtColor = waitTxtColor;
			_coinsWaitTimeTxtReadyColor = readyTxtColor;
		}

		/// <summary>
		/// Stored once in root coordinates, so later moves of the target are not followed; without
		/// a call coins fly to (0,0).
		/// </summary>
		public void SetShowingCoinMoveTarget(GObject target)
		{
			_showJlDialogMoveTargetPosition = target.LocalToRoot(Vector2.zero, GRoot.inst);
		}
		
		private GComponent _freeCoinsDialog;
		private GButton _freeGoldBtn;
		private int _doubleFreeGold;
		private GTextField _freeGoldTxt;

		public void Show()
		{
			if (!enableUseFreeJlCoins)
			{
				return;
			}
			
			if (_freeCoinsDialog == null)
			{
				_freeCoinsDialog = UIPackage.CreateObject(_pkgName, "Public_FreeCoinDialog").asCom;
				GRoot.inst.AddChild(_freeCoinsDialog);
				_freeCoins_goldIcon = _freeCoinsDialog.GetChild("goldIcon");
				_freeGoldTxt = _freeCoinsDialog.GetChild("goldTxt").asTextField;
				_freeGoldBtn = _freeCoinsDialog.GetChild("freeGoldBtn").asButton;
				// Shows the doubled amount and hides the button; if the rewarded video completes,
				// a second animation pays _doubleFreeGold through the same callback.
				_freeGoldBtn.onClick.Add(() =>
				{
					_freeGoldTxt.text = _doubleFreeGold + "";
					_freeGoldBtn.visible = false;
					AdManager.ShowRewardedVideo(() =>
					{
						GameEngine.inst.StartCoroutine(ShowFreeGoldAnim(() =>
						{
							if (_rewardCoinSuccessCallbak != null)
							{
								_rewardCoinSuccessCallbak(_doubleFreeGold);
							}
						}, _showJlDialogMoveTargetPosition, _freeCoins_goldIcon));
					}, () =>
					{
					});
				});
				_freeCoinsDialog.GetChild("closeBtn").onClick.Add(() =>
				{
					_freeCoinsDialog.visible = false;
				});
				_freeCoinsDialog.Center();
			}

			_freeCoinsDialog.visible = true;

			if (AdManager.IsLoadedRewardedVideo())
			{
				_freeGoldBtn.visible = true;
			}
			else
			{
				_freeGoldBtn.visible = false;
			}

			_jljeBtn.GetTransitionAt(0).Stop();
			if (_jljeBtnIcon != null)
			{
				_jljeBtnIcon.rotation = 0;
			}

			// A roll of 15 shows 15 now and keeps 30 for the ad button; ResetNextRewardTime then
			// restarts the wait.
			int goldCnt = _rewardController.GetRandomRewardCoins();
			_doubleFreeGold = goldCnt * 2;
			_freeGoldTxt.text = goldCnt + "";
			//开始倒计时
			_rewardController.ResetNextRewardTime();

			GGraph bg = _freeCoinsDialog.GetChild("bg").asGraph;
			// The negative dialog position puts the background's corner at the root origin, so it
			// fills the screen behind the dialog.
			bg.SetSize(GRoot.inst.width, GRoot.inst.height);
			bg.SetXY(-_freeCoinsDialog.x, -_freeCoinsDialog.y);

			// The base roll is paid when this animation ends, whether or not the ad is watched
			// later.
			GameEngine.inst.StartCoroutine(ShowFreeGoldAnim(() =>
			{
				if (_rewardCoinSuccessCallbak != null)
				{
					_rewardCoinSuccessCallbak(goldCnt);
				}
			}, _showJlDialogMoveTargetPosition, _freeCoins_goldIcon));
		}

		private WaitForSeconds _freeGoldAnimWait = new WaitForSeconds(0.1f);
		private GObject _freeCoins_goldIcon;

		private System.Collections.IEnumerator ShowFreeGoldAnim(Action playFinish, Vector2 targetPos, GObject goldIcon)
		{
			Vector2 initPos = goldIcon.LocalToRoot(Vector2.zero, GRoot.inst);
			string goldIconUrl = goldIcon.resourceURL;
			// Five copies leave 0.1 s apart and each flies 0.3 s; playFinish runs after the fifth
			// wait, about 0.5 s, while the last coin lands near 0.7 s and then returns to the
			// pool.
			for (int i = 0; i < 5; i++)
			{
				GObject obj = _pool.GetObject(goldIconUrl);
				obj.position = initPos;
				obj.size = goldIcon.size;
				obj.TweenMove(targetPos, 0.3f).OnComplete(() =>
				{
					obj.RemoveFromParent();
					_pool.ReturnObject(obj);
				});
				GRoot.inst.AddChild(obj);

				yield return _freeGoldAnimWait;
			}

			if (playFinish != null)
			{
				playFinish();
			}
		}

		public void Update()
		{
			_rewardController.UpdateTime();
		}
	}
}
