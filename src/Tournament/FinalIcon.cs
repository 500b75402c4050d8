/*
 * Finalist icon driven entirely by the data setter: a non-null finalist initialises the character
 * icon with asset, enables profile taps when a user id exists, and sets a win or lose sprite if
 * enableResult is on.
 */
using UnityEngine;


namespace Tournament
{
	/// <summary>
	/// FinalView中のユーザのアイコンとして使われている
	/// </summary>
	public class FinalIcon : MonoBehaviour
	{
		private FinalistData _data; // 実体
		public FinalistData data   // プロパティ
		{
			get { return _data; }
			set
			{
				_data = value;

				// Assigning null only clears the reference; the icon and result sprite keep the
				// previous finalist's display.
				if (_data != null)
				{
					icon.Init(_data.favorite, asset);
					if (!string.IsNullOrEmpty(_data.favorite.uid))
					{
						icon.profile = CharacterIconBase.PROFILE.TAP;
						icon.userID = _data.favorite.uid;
					}

					// asset and enableResult are read here, so set them before assigning data.
					if (enableResult)
					{
						result.gameObject.SetActive(true);
						if (_data.result == RESULTTYPE.LOSE)
						{
							result.spriteName = "tournament_text_lose";
						}
						else if (_data.result == RESULTTYPE.WIN || _data.result == RESULTTYPE.EXCELENT)
						{
							result.spriteName = "tournament_text_win";
						}
						else
						{
							result.spriteName = string.Empty;							
						}
					}
					else
					{
						result.gameObject.SetActive(false);
					}
				}
			}
		}

		[SerializeField]
		private CharacterIconBase icon;

		[SerializeField]
		private UISprite result; // WIN or LOSE

		[HideInInspector]
		public CharacterIconAsset asset;

		[HideInInspector]
		public bool enableResult = true;
	}
}
