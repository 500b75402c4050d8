/*
 * Shows a gift confirmation or gift result message in two panels, formatting the recipient name,
 * item name and count. A button press hides the popup and reports the pressed button's GameObject
 * name; callers compare that name with strings such as "yes" and "ok". Cancel hides it without a
 * callback.
 */
using UnityEngine;

namespace ItemList {
	//プレゼント表示用
	public class ItemMessagePopup : MonoBehaviour {
		public enum TYPE {
			CONFIRM,
			RESULT,
		}
		public delegate void OnClick(object obj);
		public ItemMessagePopup.OnClick onClickButton;

		[SerializeField] private GameObject confirmPanel;
		[SerializeField] private GameObject resultPanel;
		[SerializeField] private UILabel    confirmLabel;
		[SerializeField] private UILabel    resultLabel;

		private ItemListData.Item     item;
		private ItemListData.SendUser user;

		internal void Show(ItemMessagePopup.TYPE type, ItemListData.Item item, ItemListData.SendUser user, int count) {
			this.item = item;
			this.user = user;

			// Activated before the switch, so both panels are set on a visible popup.
			gameObject.SetActive(true);
			switch(type) {
			case TYPE.CONFIRM:
				confirmPanel.SetActive(true);
				resultPanel.SetActive(false);
				confirmLabel.text = Localization.Format("ITEM_GIFT_FORMAT", user.name, item.name, count);
				break;
			case TYPE.RESULT:
				confirmPanel.SetActive(false);
				resultPanel.SetActive(true);
				resultLabel.text = Localization.Format("ITEM_GIFTED_FORMAT", user.name, item.name, count);
				break;
			}
		}

		public void OnClickCancel() {
			gameObject.SetActive(false);
		}

		public void OnClickButton(GameObject go) {
			// Hidden before the callback, so the callback can reopen the popup with new content.
			gameObject.SetActive(false);
			if(onClickButton != null) {
				// The button object's name is the result value; renaming a button changes what
				// callers receive.
				onClickButton(go.name);
			}
		}
	}
}
