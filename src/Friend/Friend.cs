/*
 * Runs the friend screen. The main panel stays hidden until the scene manager starts the scene,
 * and an optional approval callback from the boot parameter is kept for the child views. The
 * screen also owns the footer that shows the friend count against the limit. Child views write
 * FriendNum, FriendMax and ApprovalNum, and each write to the first two rebuilds the footer text.
 */
using UnityEngine;

namespace Friend
{
	public class Friend : MonoBehaviour
	{
		public class BootParam
		{
			public CallBackAcceptFriendApproval del;	//친구 승인시 불러줄 콜백
		}

		public delegate void CallBackAcceptFriendApproval(int num);
		public CallBackAcceptFriendApproval callbackAcceptFriendApproval = null;

		[SerializeField]
		GameObject main = null;

		[SerializeField]
		UILabel friendNumFooterLabel = null;

		[SerializeField]
		NoticeNumPrefab approvalNumPrefab = null;

		[SerializeField]
		GameObject extentionBtn = null;

		[SerializeField]
		internal FriendSortPopup sortPopup = null;

		int _friendNum = 0, _friendMax = 0;

		internal int ExpandPrice = 0;
		internal int ExpandNum = 0;

		/// <summary>
		/// The panel is hidden here and shown only in OnStartScene, so it stays invisible until the
		/// scene has been started.
		/// </summary>
		void Awake()
		{
			main.SetActive(false);
		}

		void OnStartScene(object param)
		{
			if (param is BootParam)
			{
				BootParam boot = param as BootParam;
				callbackAcceptFriendApproval = boot.del;
			}

			main.SetActive(true);
		}

		public void OnClose()
		{
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.Friend);
		}
		
		public int FriendNum
		{
			get{return _friendNum;}
			set{
				_friendNum = value;
				UpdateFooterLabel();
			}
		}

		public int FriendMax
		{
			get{return _friendMax;}
			set{
				_friendMax = value;
				UpdateFooterLabel();
			}
		}
		
		public int ApprovalNum
		{
			get{return approvalNumPrefab.Num;}
			set{approvalNumPrefab.Init(value);}
		}

		void UpdateFooterLabel()
		{
			// With 12 friends and a limit of 50, the label reads the FRND_NUM text followed by
			// "12/50".
			friendNumFooterLabel.text = string.Format ("{0} {1}/{2}", Localization.Get("FRND_NUM"), _friendNum, _friendMax);
		}

		public void OnTabChange(UIToggle dispatcher, FriendView targetView)
		{
			targetView.OnValueChange(dispatcher);
		}

		internal void SetActiveExtention(bool enable)
		{
			extentionBtn.SetActive (enable);
		}

		public void OnTapExpandFriendMaxPopup()
		{
			MonoSingleton<SceneManager>.instance.AddScene(
				SceneId.ShopExpandLimit,
				new ShopExpandLimit.BootParam {
					targetOnly = ShopExpandLimit.ExpandTarget.FRIEND,
					onFinishExpand = (ShopData.ShopExpandLimitData data) => {
						// Writing through the property instead of _friendMax also refreshes the
						// footer with the new limit.
						FriendMax = data.friend_limit;
					}
				}
			);
		}
	}
}
