/*
 * Shows the result of a link-field battle and lets the player replay it or return. Init stores the
 * result and battle data and builds the win or lose spine effect. Show fills the attack number,
 * opponent info and point labels, then starts the looping animation. Init must run before Show,
 * which reads the stored data.
 */
using UnityEngine;

namespace LinkField
{
	public class LinkFieldBattleResult : MonoBehaviour
	{
		[SerializeField] private LinkFieldMainView mainView;
		[SerializeField] private ColosseumEntryVSUser vsUserInfo;
		[SerializeField] private Points points;
		[SerializeField] private UILabel attackNumberLabel;
		[SerializeField] private SpineUtility spineEffect;
		
		private AssetBundleLoader loader;
		private LinkFieldButtleResultData resultData;
		private BattleData.BattleDirection battleData;
		private string assetName = string.Empty;
		private string effectAnimName = string.Empty;

		/// <summary>
		/// Groups the point labels so they can be assigned in the inspector as one object.
		/// </summary>
		[System.Serializable]
		private class Points
		{
			[SerializeField] private UILabel battlePtLabel;
			[SerializeField] private UILabel winPtLabel;
			[SerializeField] private UILabel repelPtLabel;
			[SerializeField] private UILabel fieldPtLabel;
			[SerializeField] private UILabel totalGetPtLabel;
			[SerializeField] private UILabel myGuildTotalPtLabel;

			internal void Init(LinkFieldButtleResultData data)
			{
				// The NGUI colour markup shows each value in yellow; "[-]" ends the colour.
				battlePtLabel.text = string.Format("[ffff00]{0}[-]", data.battlePoint);
				winPtLabel.text = string.Format("[ffff00]{0}[-]", data.winPoint);
				repelPtLabel.text = string.Format("[ffff00]{0}[-]", data.repelPoint);
				fieldPtLabel.text = string.Format("[ffff00]{0}[-]", data.fieldPoint);
				// "#,0" adds group separators, for example 1234567 becomes "1,234,567" in cultures
				// that use commas.
				totalGetPtLabel.text = data.totalGetPoint.ToString("#,0");
				myGuildTotalPtLabel.text = data.myGuildTotalPoint.ToString("#,0");
			}
		}
		
		internal void Init(AssetBundleLoader loader, LinkFieldButtleResultData resultData, BattleData.BattleDirection battleData)
		{
			this.loader = loader;
			this.resultData = resultData;
			this.battleData = battleData;

			// Any nonzero result counts as a win; resultType is padded to two digits, so 3 gives
			// "win03".
			if (battleData.result != 0)
			{
				assetName = "battle/result/win_2";
				effectAnimName = string.Format("win{0:00}", battleData.resultType);
			}
			else
			{
				assetName = "battle/result/lose_2";
				effectAnimName = "lose01";
			}

			var spineAsset = new SpineUtility.SpineAssetDirect(assetName, "skeleton");
			spineEffect.Create(SpineUtility.Load(spineAsset, loader));
		}
		
		internal void Show()
		{
			gameObject.SetActive(true);
			attackNumberLabel.text = resultData.selectedGridNo.ToString();
			
	        vsUserInfo.Init(new CharacterIconAsset(loader), battleData.enemyInfo);
            points.Init(resultData);
            // Adds "_loop" to the chosen name and loops it, for example "win03_loop" or
            // "lose01_loop".
            spineEffect.SetAnimation(effectAnimName + "_loop", true);
		}

	    internal void Hide()
	    {
	        gameObject.SetActive(false);
	    }

		public void OnClickReplay()
		{
			// Replays the stored battle through the main view's battle loader, then hides this
			// screen.
			mainView.battleLoader.BattleStart(battleData, 0f, 0f, false, false, false);
			Hide();
		}
		
		public void OnClickReturn()
		{
			// The screen is hidden before the main view reloads.
			Hide();
			mainView.OnReload();
		}
	}
}
