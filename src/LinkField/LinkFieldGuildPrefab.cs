/*
 * Guild name entry that reports its gid to a tap delegate. When no delegate is given, Init
 * disables the entry's LongTap component.
 */
using UnityEngine;

namespace LinkField
{
	public class LinkFieldGuildPrefab : MonoBehaviour
	{
		internal delegate void OnTapDelegate(long guildId);

		// ラベル
		[SerializeField]
		private UILabel guildNameLabel;

		internal long gid { get; private set; }

		private OnTapDelegate onTapDelegate;

		internal void Init(long gid, string guildName, OnTapDelegate onTapDelegate = null)
		{
			this.gid = gid;
			guildNameLabel.text = guildName;

			this.onTapDelegate = onTapDelegate;
			// Requires a LongTap component on the same GameObject.
			gameObject.GetComponent<Commons.LongTap>().enabled = onTapDelegate != null;
		}

		/// <summary>
		/// ギルドPrefabが押された
		/// </summary>
		public void OnClickGuildPrefab()
		{
			if (onTapDelegate != null)
			{
				onTapDelegate(gid);
			}
		}
	}

}
