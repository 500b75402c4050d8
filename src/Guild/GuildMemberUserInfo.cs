/*
 * Fills a compact user header with icon, name, titles, rank and a friend mark. It can be filled
 * either from a guild member record or from profile data. In both cases the icon's collider flag
 * is turned off and the friend mark shows for any nonzero friend value.
 */
using UnityEngine;

namespace Guild
{
  public class GuildMemberUserInfo : MonoBehaviour
  {
    [SerializeField]
    private CharacterIconBase icon;
    [SerializeField]
    private UILabel nameLabel;
    [SerializeField]
    private Commons.UserTitlePrefab titlePrefab;
    [SerializeField]
    private UILabel rankLabel;
    [SerializeField]
    private GameObject friendMark;

    /// <summary>
    /// Returns whatever name the last Init wrote to the label.
    /// </summary>
    internal string Name
    {
      get
      {
        return this.nameLabel.text;
      }
    }

    internal void Init(CharacterIconAsset asset, GuildData.GuildMember data)
    {
      this.icon.enbableCollider = false;
      this.icon.Init(data, asset);
      this.nameLabel.text = data.name;
      this.titlePrefab.Init(data.title1, data.title2);
      this.rankLabel.text = data.rank.ToString();
      this.friendMark.SetActive(data.friend != 0);
    }

    /// <summary>
    /// The profile overload draws the icon from the favourite character and sets a single title. It
    /// takes the friend flag as a separate argument.
    /// </summary>
    internal void Init(CharacterIconAsset asset, CharacterProfileData.User user, CharacterProfileData.Char fav, int friend)
    {
      this.icon.enbableCollider = false;
      this.icon.Init(fav, asset);
      this.nameLabel.text = user.userName;
      this.titlePrefab.Init(user.userTitle);
      this.rankLabel.text = user.userRank.ToString();
      this.friendMark.SetActive(friend != 0);
    }
  }
}
