/*
 * Fills one ranking row from a RankUser: rank, a title looked up from the two title ids, name,
 * ranked value and character icon. The icon is either made non-tappable or set up to open that
 * user's profile on tap.
 */
using ColosseumData;
using UnityEngine;

public class ColosseumRankUser : MonoBehaviour {
  [SerializeField] private CharacterIconBase icon;
  [SerializeField] private UILabel rankNumber;
  [SerializeField] private UILabel userTitle;
  [SerializeField] private UILabel userName;
  [SerializeField] private UILabel valueName;
  [SerializeField] private UILabel valueNumber;

  private ColosseumData.RANKTYPE rankType;

  private RankUser _data;
  public RankUser Data
  {
    get { return _data; }
  }

  public void Init(CharacterIconAsset iconAsset, RankUser data, ColosseumData.RANKTYPE type, bool disableCollider = true)
  {
    this._data = data;

    rankNumber.text = data.rank.ToString();
    userTitle.text = TitleData.GetTitle(data.title1, data.title2).name;
    userName.text  = data.name;
    // The caption is rewritten only when the ranking type differs from the one last applied, so
    // repeated Init calls with the same type keep the existing text.
    if (rankType != type) {
      valueName.text = type == ColosseumData.RANKTYPE.WINS ? Localization.Get("BTR_RANKVALUE_WINS") : Localization.Get("BTR_RANKVALUE_DAMAGE");
      rankType       = type;
    }
    valueNumber.text = data.value.ToString();
    icon.Init(data, iconAsset);
    if (disableCollider)
      icon.enbableCollider = false;
    else {
      icon.profile = CharacterIconBase.PROFILE.TAP;
      icon.userID   = data.uid;
    }
  }
}
