/*
 * Plain holder for a parent reference, two ids, and a uid that defaults to "0".
 */
using UnityEngine;

namespace AcceDetailData
{
	public class BootParam
	{
		public PopupParentInterface parent = null;
		public long mid;
		public string cid;
		public string uid = "0";
	}
}
