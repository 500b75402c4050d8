/*
 * Search form for inviting users. Show keeps the master menu as parent and fills the rank range
 * with 1 and 200. Search calls the parent's OnRequestInviteUser with 4 and the range, and the
 * bookmark button calls it with 5 and zeros.
 */
using UnityEngine;

public class GuildHomeSearchInviteUser : MonoBehaviour
{
    [SerializeField] UIInputEx rankMin;
    [SerializeField] UIInputEx rankMax;

    private GuildHomeMasterMenu parent;

    public void Show(GuildHomeMasterMenu masterMenu)
    {
        this.parent = masterMenu;

        gameObject.SetActive(true);

        rankMin.value = "1";
        rankMax.value = "200";
    }

    public void OnClickSearch()
    {
        int min = 0;
        int max = 0;

        // If either field is not a whole number, nothing is sent and the form stays open.
        bool flg = int.TryParse(rankMin.value, out min);
        if (!flg)
        {
            return;
        }

        flg = int.TryParse(rankMax.value, out max);
        if (!flg)
        {
            return;
        }

        // A reversed range is swapped, so entering 200 and 1 searches from 1 to 200.
        if (min > max)
        {
            int tmp = min;
            min = max;
            max = tmp;
        }

        parent.OnRequestInviteUser(4, min, max);
    }

    public void OnClickBookmark()
    {
        parent.OnRequestInviteUser(5, 0, 0);
    }

    public void OnClickCancel()
    {
        // Cancel hides the form and shows the parent master menu again.
        gameObject.SetActive(false);
        parent.gameObject.SetActive(true);
    }
}
