/*
 * Base popup: Show and Hide switch this object and its Bg together, and ErrorMassage turns the
 * numeric status into a localized message.
 */
using UnityEngine;

namespace Friend
{
	public class FriendPopup : MonoBehaviour
	{
	    public GameObject Bg;
	    
	    public int status = 0;
	    
	    public virtual void Show()
	    {
	        NGUITools.SetActive(this.gameObject, true);
	        NGUITools.SetActive(Bg, true);
	    }
		
		public virtual void Hide()
	    {
	        NGUITools.SetActive(this.gameObject, false);
	        NGUITools.SetActive(Bg, false);
	    }
		
		/// <summary>
		/// Returns srctext unchanged when status is 0; 2, 3 and 4 get their own keys, and any other
		/// nonzero value gets FRND_APPLY_ERROR.
		/// </summary>
		public string ErrorMassage(string srctext)
	    {
	        string ret = srctext;
	        //もうすでに上限エラー
	        if (status == 2)      //MAX数いっぱいで申請しようとした
	        {
	            ret = Localization.Get("FRND_MAX_MYSELF");
	        }
	        else if (status == 3)//申請して一杯になった
	        {
	            ret = Localization.Get("FRND_MAX_OTHER");
	        }
	        //クールタイムエラー
	        else if (status == 4)
	        {
	            ret = Localization.Get("FRND_APPLY_PERIOD");
	        }
	        else if (status != 0)//ShowFriendAppResultのなかで０のとき以外は通信エラーでいいじゃん
	        {
	            ret = Localization.Get("FRND_APPLY_ERROR");
	        }
	        return ret;
	    }
	}
}
