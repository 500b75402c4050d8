/*
 * Displays one reward list row. Assigning data switches between a title-only panel and an item
 * panel showing an icon, a name and a rare marker. Null data hides both panels.
 */
using System;
using UnityEngine;

namespace MultiBattle {
	/// <summary>
	/// 報酬項目
	/// </summary>
	public class MultiBattleRewardItem : MonoBehaviour {

		/// <summary> 
		/// 招待時のコールバック
		/// </summary>
		public OnClickInvite onCkickInvite;
		public delegate void OnClickInvite(MultiBattleFriendItem item);
		#region Exported members

		/// <summary> タイトル </summary>
		[SerializeField]
		private GameObject titlePanel;
		/// <summary> 内容 </summary>
		[SerializeField]
		private GameObject itemPanel;
		/// <summary> タイトルテキスト </summary>
		[SerializeField]
		private UILabel title;
		/// <summary> アイコン </summary>
		[SerializeField]
		private MultiTypeIcon icon;
		/// <summary> アイテム名テキスト </summary>
		[SerializeField]
		private UILabel itemName;
		/// <summary> レア </summary>
		[SerializeField]
		private UISprite rareSprite;

		#endregion

		#region Public members

		/// <summary>
		/// Must be set before data is assigned, because the setter passes it to icon.Init.
		/// </summary>
		public BonusData.Loaders loaders;

		/// <summary>
		/// RewardItemをセットする
		/// </summary>
		/// <value>The data.</value>
		public RewardItem data {
			get {
				return _data;
			}
			set {
				_data = value;
				if (_data != null) {
					// A TITLE entry uses only its title text; any other type reads reward and
					// rare.
					if (_data.type == RewardItem.TYPE.TITLE) {
						titlePanel.SetActive(true);
						itemPanel.SetActive(false);
						title.text = _data.title;
					}
					else {
						titlePanel.SetActive(false);
						itemPanel.SetActive(true);

						icon.Init(loaders, _data.reward, false);
						icon.AddOnTapToShowDetail(false);
						itemName.text = _data.reward.name;
						// The rare marker shows only when rare equals 1.
						rareSprite.gameObject.SetActive(_data.rare == 1);
					}
				}
				else {
					titlePanel.SetActive(false);
					itemPanel.SetActive(false);
				}
			}
		}

		#endregion

		#region Private members

		RewardItem _data;

		#endregion
	}
}
