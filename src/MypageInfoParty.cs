/*
 * Shows the party list on the my page as a row of items that can be swiped, with one toggle per
 * party and a label for the party name. Each item's object name is its index, and the same index
 * selects the toggle and the party passed to the parent page. When a tap centers an item, or the
 * scroll settles on one, the matching toggle turns on while it moves. When centering finishes, the
 * parent switches to that party.
 */
using UnityEngine;
using System.Collections.Generic;

public class MypageInfoParty : MonoBehaviour
{
    [SerializeField]
    public UILabel _name;
    [SerializeField]
    public MyPage _parent;
    [SerializeField]
    public List<UIToggle> _partytoggles = new List<UIToggle>();
    [SerializeField]
    public List<MypageInfoPartyItem> _partyitems = new List<MypageInfoPartyItem>();
    [SerializeField]
    public UICenterOnChild _child;

    GameObject center;
    
    void Awake()
    {
        // Assigning these in Awake means the callbacks are in place before any centering runs.
        _child.onCenter = this.OnCenter;
        _child.onFinished = this.OnFinished;
    }

    public void Init(MypageData.Parties parties)
    {
        foreach(MypageInfoPartyItem item in _partyitems)
        {
            // Each item's object name must parse as an integer, and that integer is the party key
            // used in the lookup.
            item.Set(parties.Get(int.Parse(item.name)));
        }
    }
    

    public void SetPartyName(MypageData.Party data)
    {
        
        // An empty name falls back to the localized default text plus the pid, so pid 3 shows that
        // text followed by "3".
        if (data.name.Length != 0)
        {
            //ユーザー指定の名称が入っていればそれを採用する。
            _name.text = data.name;
        
        }
        else
        {
            //指定のないパーティについては「パーティ」＋数字のでデフォルトをみせる。
            string party = Localization.Get("NONAMEPARTY");
            _name.text = party + data.pid.ToString();
        
        }
    }

    public void OnClick(GameObject obj)
    {
        int index = int.Parse(obj.name);
        _child.CenterOn(_partyitems[index].gameObject.transform);
    }

    public void OnFinished()
    {
        // This reads center, which only OnCenter assigns, so OnCenter has to run before centering
        // finishes.
        int index = int.Parse(center.name);
        _partytoggles[index].value = true;
        _parent.ChangeParty(index);
    }

    public void OnCenter(GameObject obj)
    {
        // The toggle is set only when the centered object changes, so repeated callbacks for the
        // same item do nothing.
        if (center == null || center.name != obj.name)
        {
            center = obj;
            int index = int.Parse(center.name);
            _partytoggles[index].value = true;
        }
    }
}
