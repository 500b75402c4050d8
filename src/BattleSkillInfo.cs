/*
 * Shows the banner for a character's skill during battle. SetSkill resets the widgets, fills in
 * the name and icons, and moves the title and lights under the character's popup panel and a given
 * panel. UpdateSkillInfo then appends one line of skill text per call through the shared builder.
 * ClearSkill fades out, and the tween callbacks put the lights and title back under
 * titleContainer, so SetSkill must come before UpdateSkillInfo and Reposition.
 */
using System.Text;
using UnityEngine;

public class BattleSkillInfo : MonoBehaviour
{
	public UISprite bg;

	public UISprite type;

	public UISprite rare;

	public UILabel name;

	public UILabel name2;

	public GameObject detailPanel;

	public UILabel detail;

	public GameObject title;

	public GameObject titleContainer;

	public TweenPosition position;

	public TweenAlpha alpha;

	public TweenAlpha typeAlpha;

	public GameObject lights;

	public GameObject crossAnim;

	public UIAnimation successAnim;

	private Vector3 defaultPos;

	private BattleCharacter current;

	private MasterData.Skill2 skill;

	private bool skill_success;

	private bool skill_cancel;

	private StringBuilder builder = new StringBuilder();

	private void Awake()
	{
		// Original local position of the lights, reused as an offset in SetSkill and restored when
		// their tween ends.
		defaultPos = lights.transform.localPosition;
	}

	public void SetSkill(BattleData.BattleAction action, BattleCharacter cur, UIPanel parent)
	{
		current = cur;
		skill_success = action.success;
		skill_cancel = action.cancel;
		alpha.value = 1f;
		alpha.enabled = false;
		detailPanel.SetActive(value: false);
		successAnim.gameObject.SetActive(value: false);
		crossAnim.gameObject.SetActive(value: false);
		skill = MonoSingleton<DataManager>.instance.GetSkill2(action.skillID);
		detail.text = string.Empty;
		// Clearing the builder keeps text from the previous skill out of the new detail.
		builder.Length = 0;
		detail.transform.localPosition = new Vector3(0f, 44f, 0f);
		// With no skill data or no character the widgets stay reset, but the banner is not
		// activated.
		if (skill != null && current != null)
		{
			UILabel uILabel = name;
			string text = skill.name;
			name2.text = text;
			uILabel.text = text;
			bg.spriteName = "skill_blur";
			type.spriteName = "type_" + CommonAtlasSprite.ConvertAttr(skill.attr);
			rare.spriteName = CommonAtlasSprite.SkillRareSpriteName(skill.rare);
			base.gameObject.SetActive(value: true);
			// Cancels the battle's scaling on the reparented widgets, e.g. globalScale 0.8 gives
			// 1.25.
			float num = 1f / current.battle.globalScale;
			title.transform.parent = current.popupPanel.transform;
			title.transform.localPosition = new Vector3(0f, current.pos_c, 0f);
			title.transform.localScale = new Vector3(num, num, 0f);
			position.ResetToBeginning();
			position.PlayForward();
			lights.gameObject.SetActive(value: true);
			// Example: character y 100, pos_c 50 and default lights y 20 place the lights at y 170
			// on the given panel.
			float num2 = current.transform.localPosition.y + current.pos_c + defaultPos.y;
			lights.transform.parent = parent.transform;
			lights.transform.localPosition = new Vector3(defaultPos.x, num2, 0f);
			lights.transform.localScale = new Vector3(num, num, 0f);
			UITweener[] components = lights.GetComponents<UITweener>();
			int i = 0;
			for (int num3 = components.Length; i < num3; i++)
			{
				UITweener uITweener = components[i];
				uITweener.ResetToBeginning();
				uITweener.PlayForward();
			}
			typeAlpha.ResetToBeginning();
			typeAlpha.PlayForward();
		}
	}

	public void UpdateSkillInfo(BattleData.BattleParam param)
	{
		// The first call after SetSkill opens the panel and shows the success or cancel marks;
		// later calls only start a new line.
		if (!detailPanel.activeSelf)
		{
			detailPanel.SetActive(value: true);
			if (skill_success)
			{
				successAnim.gameObject.SetActive(value: true);
				successAnim.Play();
			}
			else
			{
				successAnim.gameObject.SetActive(value: false);
			}
			if (skill_cancel)
			{
				crossAnim.gameObject.SetActive(value: true);
			}
			else
			{
				crossAnim.gameObject.SetActive(value: false);
			}
			skill_success = false;
		}
		else
		{
			builder.Append("\n");
		}
		// Nothing is appended for a cancelled skill or a zero seq, though the newline above is
		// still added.
		if (!skill_cancel && skill != null && param.seq != 0)
		{
			string skillInfo = skill.GetSkillInfo(param.seq);
			builder.Append(skillInfo);
			detail.text = builder.ToString();
			if (detail.height > 88)
			{
				// Text taller than 88 is raised by the overflow from the base y of 44, e.g. height
				// 120 gives y 76.
				int num = 44 + (detail.height - 88);
				detail.transform.localPosition = new Vector3(0f, num, 0f);
			}
		}
	}

	public void Reposition()
	{
		// Reapplies the title's offset and inverse scale from the current globalScale and pos_c,
		// and does nothing once current is cleared.
		if (base.gameObject.activeSelf && current != null)
		{
			float num = 1f / current.battle.globalScale;
			title.transform.localPosition = new Vector3(0f, current.pos_c, 0f);
			title.transform.localScale = new Vector3(num, num, 0f);
		}
	}

	public void OnLightsAnimFinished()
	{
		lights.gameObject.SetActive(value: false);
		Transform transform = lights.transform;
		Transform transform2 = titleContainer.transform;
		transform.parent = transform2.transform;
		lights.transform.localPosition = defaultPos;
		lights.transform.localScale = Vector3.one;
	}

	public void OnPositionAnimFinished()
	{
		bg.spriteName = "skill_bg";
	}

	public void ClearSkill()
	{
		skill = null;
		// When inactive the fade is skipped and cleanup runs at once.
		if (base.gameObject.activeSelf)
		{
			alpha.ResetToBeginning();
			alpha.PlayForward();
		}
		else
		{
			OnAlphaAnimFinished();
		}
	}

	public void OnAlphaAnimFinished()
	{
		Transform transform = title.transform;
		Transform transform2 = titleContainer.transform;
		transform.parent = transform2.transform;
		Vector3 localPosition = title.transform.localPosition;
		title.transform.localPosition = new Vector3(localPosition.x, 0f, 0f);
		title.transform.localScale = Vector3.one;
		// Clearing current also stops Reposition from moving the title.
		current = null;
		detailPanel.SetActive(value: false);
		base.gameObject.SetActive(value: false);
	}
}
