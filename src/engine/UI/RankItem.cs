/*
 * Leaderboard row: ConstructFromXML caches its controller and text fields, and SetData fills them.
 */
using FairyGUI;

namespace engine.UI
{
	public class RankItem : GComponent
	{
		private Controller _rankPM;
		private GTextField _rankTxt;
		private GTextField _username;
		private GTextField _score;

		public override void ConstructFromXML(FairyGUI.Utils.XML xml)
		{
			base.ConstructFromXML(xml);
			_rankPM = GetController("rankPM");
			_rankTxt = GetChild("rankTxt").asTextField;
			_username = GetChild("username").asTextField;
			_score = GetChild("score").asTextField;
		}

		public void SetData(int rank, string uname, string scoreStr)
		{
			// Ranks 1 to 3 pick controller pages 1 to 3 and leave rankTxt untouched; rank 7 uses
			// page 0 and shows "7".
			if (rank == 1)
			{
				_rankPM.selectedIndex = 1;
			}
			else if (rank == 2)
			{
				_rankPM.selectedIndex = 2;
			}
			else if (rank == 3)
			{
				_rankPM.selectedIndex = 3;
			}
			else
			{
				_rankPM.selectedIndex = 0;
				_rankTxt.text = "" + rank;
			}

			_username.text = uname;
			_score.text = scoreStr + "";
		}
	}
}
