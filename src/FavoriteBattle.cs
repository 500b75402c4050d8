/*
 * Shows one saved favorite battle record in a reusable slot. Init stores the record and resets
 * every toggle. It then either shows the empty-slot box or fills both players' icons, names,
 * ranks, titles, damage, turn count, duration and group plate. The publish and delete buttons stay
 * visible only when the record's player is the signed-in user. Tap handlers pass this instance to
 * onTapReplay and onTapDelete, and the slide switch flips open_status on the shared data object so
 * its owner can send the new value later.
 */
using UnityEngine;

public class FavoriteBattle : MonoBehaviour
{
    public delegate void OnTapCallback(FavoriteBattle battlePrefab);
    /// <summary>
    /// Both callbacks are optional; the tap handlers check for null, so a slot with no listener
    /// ignores taps.
    /// </summary>
    public OnTapCallback onTapReplay;
    public OnTapCallback onTapDelete;

    // ラベル
    [SerializeField] private UILabel myName;
    [SerializeField] private UILabel myRank;
    [SerializeField] private Commons.UserTitlePrefab myTitle;
    [SerializeField] public CharacterIconBase myUnit;
    [SerializeField] private UILabel enemyName;
    [SerializeField] private UILabel enemyRank;
    [SerializeField] private Commons.UserTitlePrefab enemyTitle;
    [SerializeField] public CharacterIconBase enemyUnit;
    [SerializeField] private UILabel battleTitle;
    [SerializeField] private UILabel totalDamage;
    [SerializeField] private UILabel actionCount;
    [SerializeField] private UILabel battleTime;

    [SerializeField] public UISprite towerSprite;
    [SerializeField] public GameObject releaseBtn;
    [SerializeField] public GameObject deleteBtn;
    [SerializeField] public GameObject replayBtn;
    [SerializeField] public GameObject UI;
    [SerializeField] public GameObject notData;

    [SerializeField] public UIToggle switchslider;
    // data;
    public FavoriteBattleData.Data data;

    public void Init(CharacterIconAsset iconAsset, FavoriteBattleData.Data data)
    {
        // Data is a class, so this keeps a reference; open_status changes made by OnTapSlideSwitch
        // are visible to whoever passed this record in.
        this.data = data;

        // Every visibility flag is reset first because the same slot is re-initialised with
        // different records, and an earlier call may have hidden parts of it.
        this.UI.gameObject.SetActive(true);
        this.notData.gameObject.SetActive(false);

        this.releaseBtn.gameObject.SetActive(true);
        this.deleteBtn.gameObject.SetActive(true);
        this.replayBtn.gameObject.SetActive(true);

        // 登録データが0(dataないならボックス出して他の方法無し）
        if (data.register_flg == 0)
        {
            this.UI.gameObject.SetActive(false);
            this.notData.gameObject.SetActive(true);
            return;
        }

        // A registered record whose user_list held no entry for the requested uid has no player,
        // so it is treated as not the user's own.
        if (data.player == null || data.player.uid != MonoSingleton<DataManager>.instance.playerData.uid)//自分ではないならスイッチは反映されず削除、公開不可
        {
            this.releaseBtn.gameObject.SetActive(false);
            this.deleteBtn.gameObject.SetActive(false);
        }

        //スライダースイッチの初期化
        this.switchslider.value = data.open_status == 1 ? true : false;

        // When either side is missing, the icon and label fields keep whatever an earlier Init put
        // there.
        if (data.player != null && data.vsUser != null)
        {
            this.myUnit.gameObject.SetActive(true);
            // cards[0] exists for any parsed User, since its constructor always adds one Char.
            this.myUnit.Init(data.player.cards[0], iconAsset, null);

            this.enemyUnit.gameObject.SetActive(true);
            this.enemyUnit.Init(data.vsUser.cards[0], iconAsset, null);

            this.myName.text = data.player.name;
            this.myRank.text = data.player.rank.ToString();
            this.myTitle.Init(data.player.title1, data.player.title2);

            this.enemyName.text = data.vsUser.name;
            this.enemyRank.text = data.vsUser.rank.ToString();
            this.enemyTitle.Init(data.vsUser.title1, data.vsUser.title2);

            this.totalDamage.text = data.total_damage.ToString();

            this.actionCount.text = data.total_turn.ToString();

            // Treats rectime as minutes: 1505 gives day 1, hour 65 / 60 = 1 and minute 5.
            int day = data.rectime / 1440;
            int hour = (data.rectime % 1440) / 60;
            int minute = data.rectime % 60;

            this.battleTime.text = string.Empty;

            // Day and hour parts are skipped at zero, but the minute part is always appended, so
            // 1440 yields a day part followed by a zero-minute part.
            if (day > 0)
            {
                this.battleTime.text += Localization.Format("CMN_DAYS_UNIT_FORMAT",day);
            }
            if (hour > 0)
            {
                this.battleTime.text += Localization.Format("CMN_HOURS_UNIT_FORMAT", hour);
            }

            this.battleTime.text += Localization.Format("GLD_SEND_MINITES_FORMAT",minute);


            if (!string.IsNullOrEmpty(data.group_name))
            {
                this.towerSprite.gameObject.SetActive(true);
                this.battleTitle.gameObject.SetActive(true);
                this.towerSprite.spriteName = ColosseumData.TowerNamePlate.SpriteName(data.group_name);
                this.battleTitle.text = Localization.Get("CMN_GROUP") + data.group_name;
            }
            else
            {
                this.towerSprite.gameObject.SetActive(false);
                this.battleTitle.gameObject.SetActive(false);
            }
        }
    }

    public void OnTapReplayButton()
    {
        if (onTapReplay != null)
        {
            onTapReplay(this);
        }
    }

    public void OnTapSlideSwitch()
    {
        // Toggles between 0 and 1; any other value is left unchanged.
        if (data.open_status == 0)
        {
            data.open_status = 1;
        }
        else if (data.open_status == 1)
        {
            data.open_status = 0;
        }
    }

    public void OnTapDelete()
    {
        if (onTapDelete != null)
        {
            onTapDelete(this);
        }
    }
}
