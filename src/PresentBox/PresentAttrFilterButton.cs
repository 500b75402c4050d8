/*
 * A sort-menu toggle for one attribute. Init caches the sprite, toggle and collider on first use.
 * When the list is null, the button shows the no sprite, is unchecked and can't be tapped.
 * Otherwise it shows the on sprite and is checked when the list contains its attribute.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Definition;

namespace PresentBox
{
	/// <summary>属性フィルターボタン View</summary>
	internal class PresentAttrFilterButton : MonoBehaviour
	{
		/// <summary>属性</summary> 
		[SerializeField] ATTR attr;

		#region フィールド
		/// <summary>背景</summary> 
		private UISprite bodySprite;
		/// <summary>トグル</summary> 
		private UIToggle toggle;
		/// <summary>コンポーネント</summary> 
		private BoxCollider col;
		#endregion

		#region プロパティ
		/// <summary>初期化されている？</summary>
		internal bool isInited { get; private set; }
		/// <summary>選択中か</summary>
		internal bool isSelected { get { return toggle.value; } }
		/// <summary>属性</summary>
		internal ATTR attribute { get { return attr; } }
		#endregion

		#region 公開メソッド
		/// <summary>初期化</summary>
		/// <param name="attrs">ソートに指定されている属性</param>
		internal void Init(IEnumerable<ATTR> attrs)
		{
			if( bodySprite == null) {
				bodySprite = GetComponent<UISprite>();
			}
			if( toggle == null) {
				toggle = GetComponent<UIToggle>();
			}
			if( col == null) {
				col = GetComponent<BoxCollider>();
			}
			bodySprite.spriteName = string.Format(attrs == null ? "sout_{0}_no" : "sout_{0}_on", CommonAtlasSprite.AttrName(attribute));
			// Group 0 puts the toggle in no radio group, so several attributes can be checked at
			// once.
			toggle.group = 0;
			toggle.Set(attrs != null && attrs.Any(a => attribute == a), true);
			col.enabled = (attrs != null);
			isInited = true;
		}
		#endregion
	}
}
