/*
 * Moves one guild member's Spine character along the x axis. SetCoordX picks start and home
 * positions by slot number, and Update advances the movement states each frame. While the
 * character is idle, SetRandomMotion picks a new state, and OnSpineComplete returns it to the wait
 * motion after a non-looping animation, so all three share spineState.
 */
using UnityEngine;
using Spine;
public class GuildCharacter : MonoBehaviour
{
	/// <summary>
	/// Several names share values: MIN and ATTACK are 3, MOVERIGHT and NONCHANGEMAX are 6, and
	/// DISAPPER and MAX are 7, so a switch on one of them also matches the other.
	/// </summary>
	public enum GuildCharaState
	{
		NONE,
		APPER,
		AIM,
		MIN,
		ATTACK = 3,
		ARIA,
		MOVELEFT,
		MOVERIGHT,
		NONCHANGEMAX = 6,
		DISAPPER,
		MAX = 7,
		APPEREND,
		AIMEND,
		ATTACKEND,
		ARIAEND,
		MOVELEFTEND,
		MOVERIGHTEND,
		DISAPPEREND
	}

	[SerializeField]
	private SpineUtility creator;

	[SerializeField]
	private bool isInRightSide;

	[SerializeField]
	private UILabel nameLabel;

	[HideInInspector]
	public string userID;

	private int iNumber;

	public int iMemberIndex;

	private GuildCharaState spineState;

	private int iPosX;

	private int iPosXTarget;

	private int iPosXFixed;

	private bool bEnableChange;

	private float fElapsed;

	/// <summary>
	/// Both tables are indexed by iNumber, which must be 0 to 4. Slot 1 starts at 520 and settles
	/// at -220, and slot 2 starts at -520 and settles at 220.
	/// </summary>
	private static readonly int[] a_iInitX = new int[5] { 0, 520, -520, 520, -520 };

	private static readonly int[] a_iFixedX = new int[5] { 0, -220, 220, -120, 120 };

	public void Init(AssetBundleLoader loader, long mid, int number, int index, bool bChange, string uname, string uid)
	{
		nameLabel.text = uname;
		iNumber = number;
		iMemberIndex = index;
		bEnableChange = bChange;
		spineState = GuildCharaState.NONE;
		fElapsed = 0f;
		userID = uid;
		creator.SetAsset("char", mid, "motion");
		creator.LoadAsset(loader);
		creator.Create(string.Empty);
		creator.FlipX = isInRightSide;
		creator.defaultMix = 0.1f;
	}

	public void SetCoordX()
	{
		iPosX = a_iInitX[iNumber];
		iPosXTarget = a_iFixedX[iNumber];
		iPosXFixed = a_iFixedX[iNumber];
	}

	public void SetCoordX(int iCurrent, int iTarget, int iFixed)
	{
		iPosX = iCurrent;
		iPosXTarget = iTarget;
		iPosXFixed = iFixed;
	}

	public void SetDispCoordX()
	{
		Transform transform = ((Component)this).gameObject.transform;
		transform.localPosition = new Vector3(iPosX, transform.localPosition.y, transform.localPosition.z);
	}

	/// <summary>
	/// Steps iMove units toward iPosXTarget, faces the direction of travel and clamps at the
	/// target, then switches to stateNext. For example, going from 520 to -220 at 10 per frame
	/// takes 74 frames, after which FlipX is false because the target is not positive.
	/// </summary>
	public void MoveX(int iMove, GuildCharaState stateNext)
	{
		if (iPosX < iPosXTarget)
		{
			creator.FlipX = false;
			iPosX += iMove;
			if (iPosX > iPosXTarget)
			{
				iPosX = iPosXTarget;
			}
		}
		else if (iPosX > iPosXTarget)
		{
			creator.FlipX = true;
			iPosX -= iMove;
			if (iPosX < iPosXTarget)
			{
				iPosX = iPosXTarget;
			}
		}
		if (iPosX == iPosXTarget)
		{
			spineState = stateNext;
			creator.FlipX = iPosXTarget > 0;
		}
		SetDispCoordX();
	}

	public void SetState(GuildCharaState state)
	{
		spineState = state;
	}

	public bool IsDisappered()
	{
		if (spineState == GuildCharaState.DISAPPEREND)
		{
			return true;
		}
		return false;
	}

	public bool IsWait()
	{
		if (spineState == GuildCharaState.NONE)
		{
			return true;
		}
		return false;
	}

	public void SetMotion(CHRANIM anim, bool bLoop = false)
	{
		TrackEntry trackEntry = creator.SetAnimation(0, anim, bLoop);
		// Only non-looping animations get the completion handler here, so looping wait and run
		// motions do not reach OnSpineComplete through this call.
		if (trackEntry != null && !bLoop)
		{
			trackEntry.Complete += OnSpineComplete;
		}
	}

	/// <summary>
	/// Acts only from NONE. Random.Range with int bounds excludes the top, so states 3 to 6 are
	/// drawn, and 7 (DISAPPER) is drawn only when bEnableChange is set.
	/// </summary>
	public void SetRandomMotion()
	{
		if (spineState != 0)
		{
			return;
		}
		int num = 3;
		int num2 = ((!bEnableChange) ? 7 : 8);
		spineState = (GuildCharaState)Random.Range(num, num2);
		switch (spineState)
		{
		case GuildCharaState.MIN:
		case GuildCharaState.DISAPPER:
			SetMotion(CHRANIM.AIM);
			break;
		case GuildCharaState.ARIA:
			SetMotion(CHRANIM.AIM);
			break;
		case GuildCharaState.MOVELEFT:
			// Wandering stays near the home point: a character left of iPosXFixed that draws
			// MOVELEFT goes right instead. For example, with home at -220 and the character at
			// -250, the target becomes -200.
			iPosXTarget = iPosX - 50;
			if (iPosX < iPosXFixed)
			{
				iPosXTarget = iPosX + 50;
				spineState = GuildCharaState.MOVERIGHT;
			}
			SetMotion(CHRANIM.RUN, bLoop: true);
			break;
		case GuildCharaState.MOVERIGHT:
			iPosXTarget = iPosX + 50;
			if (iPosX > iPosXFixed)
			{
				iPosXTarget = iPosX - 50;
				spineState = GuildCharaState.MOVELEFT;
			}
			SetMotion(CHRANIM.RUN, bLoop: true);
			break;
		default:
			spineState = GuildCharaState.NONE;
			SetMotion(CHRANIM.WAIT, bLoop: true);
			break;
		}
	}

	public void OnSpineComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Comparing the state's text with "aim" lets the aim motion lead into the attack or aria
		// motion. Any other finished motion goes back to WAIT with state NONE.
		string text = state.ToString();
		switch (spineState)
		{
		case GuildCharaState.MIN:
			if (text == "aim")
			{
				SetMotion(CHRANIM.ATTACK, bLoop: false);
				break;
			}
			SetMotion(CHRANIM.WAIT, bLoop: false);
			SetState(GuildCharaState.NONE);
			break;
		case GuildCharaState.ARIA:
			if (text == "aim")
			{
				SetMotion(CHRANIM.ARIA);
				break;
			}
			SetMotion(CHRANIM.WAIT);
			SetState(GuildCharaState.NONE);
			break;
		default:
			SetMotion(CHRANIM.WAIT);
			SetState(GuildCharaState.NONE);
			break;
		}
	}

	/// <summary>
	/// Steps are per frame: arriving and leaving move 10 units, and wandering moves 5. DISAPPEREND
	/// has no case, so it falls to default and stays set, which is what IsDisappered checks.
	/// </summary>
	private void Update()
	{
		float deltaTime = Time.deltaTime;
		switch (spineState)
		{
		default:
			fElapsed = 0f;
			break;
		case GuildCharaState.NONE:
			fElapsed += deltaTime;
			break;
		case GuildCharaState.APPER:
			MoveX(10, GuildCharaState.APPEREND);
			break;
		case GuildCharaState.MOVELEFT:
			MoveX(5, GuildCharaState.MOVELEFTEND);
			break;
		case GuildCharaState.MOVERIGHT:
			MoveX(5, GuildCharaState.MOVERIGHTEND);
			break;
		case GuildCharaState.DISAPPER:
			MoveX(10, GuildCharaState.DISAPPEREND);
			break;
		case GuildCharaState.APPEREND:
			spineState = GuildCharaState.NONE;
			SetMotion(CHRANIM.WAIT, bLoop: true);
			break;
		case GuildCharaState.MOVELEFTEND:
			spineState = GuildCharaState.NONE;
			SetMotion(CHRANIM.WAIT, bLoop: true);
			break;
		case GuildCharaState.MOVERIGHTEND:
			spineState = GuildCharaState.NONE;
			SetMotion(CHRANIM.WAIT, bLoop: true);
			break;
		}
	}
}
