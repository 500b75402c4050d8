/*
 * Shows one character icon with up to four signed stat labels taken from an accessory. Negative
 * values get a blue gradient and a blue inverted-triangle text; other values get a red-orange
 * gradient and a triangle. Zero stats, or a null accessory, hide their labels before the grid
 * repositions. Null data hides the whole object.
 */
using UnityEngine;

public class PartyCharaInfo : MonoBehaviour
{
	[SerializeField]
	private CharacterIconBase _icon = null;
	[SerializeField]
	private UILabel _hp = null;
	[SerializeField]
	private UILabel _atk = null;
	[SerializeField]
	private UILabel _def = null;
	[SerializeField]
	private UILabel _speed = null;

	[SerializeField]
	private UIGrid _grid;

	/// <summary>
	/// The "puls" pair colours zero and positive stats; the "minus" pair colours negative stats.
	/// </summary>
	private Color32 pulsTop = new Color32(255,   0,   0, 255);
	private Color32 pulsBottom = new Color32(255, 167,  35, 255);
	private Color32 minusTop = new Color32(188, 241, 255, 255);
	private Color32 minusBottom = new Color32( 85, 136, 247, 255);

    public void Init(CharacterIcon.Data data, CharacterIconAsset asset, AcceEquipData.Accessory accs)
	{
		if (data != null)
		{
			// Display.
			gameObject.SetActive(true);

			// Init icon.
			_icon.Init(data, asset, null);
            // Message
            if (accs != null)
            {
				_hp.text = GetParamString(Localization.Get("CMN_FULL_WIDTH_HP"), accs.hp);
				_atk.text = GetParamString(Localization.Get("CMN_ATK"), accs.offense);
				_def.text = GetParamString(Localization.Get("CMN_DEF"), accs.defense);
				_speed.text = GetParamString(Localization.Get("CMN_AGI"), accs.agility);
				_hp.gradientTop = accs.hp < 0 ? minusTop : pulsTop;
				_hp.gradientBottom = accs.hp < 0 ? minusBottom : pulsBottom;
				_atk.gradientTop = accs.offense < 0 ? minusTop : pulsTop;
				_atk.gradientBottom = accs.offense < 0 ? minusBottom : pulsBottom;
				_def.gradientTop = accs.defense < 0 ? minusTop : pulsTop;
				_def.gradientBottom = accs.defense < 0 ? minusBottom : pulsBottom;
				_speed.gradientTop = accs.agility < 0 ? minusTop : pulsTop;
				_speed.gradientBottom = accs.agility < 0 ? minusBottom : pulsBottom;
				
                // A zero stat is hidden, even though its text and colour were set above.
                _hp.gameObject.SetActive(accs.hp != 0);
                _atk.gameObject.SetActive(accs.offense != 0);
                _def.gameObject.SetActive(accs.defense != 0);
                _speed.gameObject.SetActive(accs.agility != 0);
            }
            else
            {
                _hp.gameObject.SetActive(false);
                _atk.gameObject.SetActive(false);
                _def.gameObject.SetActive(false);
                _speed.gameObject.SetActive(false);
            }

            // Repositioning after toggling the labels closes the gaps left by hidden ones.
            _grid.Reposition();
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Example: type "ATK" with -5 gives "[BCF1FF]ATK5", then the inverted-triangle text, then
	/// "[-]"; 3 gives "ATK3" followed by the triangle text. BCF1FF is the hex of minusTop.
	/// </summary>
	private string GetParamString(string type, int param)
	{
		return param < 0 ? 
		"[BCF1FF]" + type + Mathf.Abs(param).ToString() + Localization.Get("CMN_INVERTED_TRIANGLE") + "[-]":
			type + param.ToString() + Localization.Get("CMN_TRIANGLE");
	}
}
