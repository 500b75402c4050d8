/*
 * Shows where the chosen recommended skill can be obtained and jumps there. recommendInfo and its
 * info must be set before OnActive, because the labels read them directly.
 */
using CharacterDetailData;

public class CharacterDetailPanelQuest : CharacterDetailPanel
{
	public CharacterIconBase icon;

	public CharacterDetailPlate skill;

	public UILabel descLabel;

	public UILabel infoLabel;

	public override void OnActive()
	{
		icon.Init(base.recommendInfo, charAsset);
		skill.skill = base.recommendInfo.master;
		descLabel.text = base.recommendInfo.master.GetInfoStringForDetail();
		infoLabel.text = string.Format("『{0}』\nでドロップします！", base.recommendInfo.info.name);
	}

	public void OnPressQuest()
	{
		if (base.recommendInfo != null)
		{
			// Unpublished or unopened routes only show a message. Otherwise the gacha type opens
			// the gacha scene with id1, and the quest type opens the quest area with id1 and id2.
			// Other types do nothing.
			switch (base.recommendInfo.info.status)
			{
			case HOWTOGETSTATUS.STS_GACHA_NO_OPEN:
			case HOWTOGETSTATUS.STS_QUEST_NO_END:
				ShowMessage($"『{base.recommendInfo.info.name}』\nは現在公開されていません");
				break;
			case HOWTOGETSTATUS.STS_QUEST_YET_OPEN:
				ShowMessage($"『{base.recommendInfo.info.name}』\nは開放されていません");
				break;
			default:
				switch (base.recommendInfo.info.type)
				{
				case GETTYPE.GACHA:
					MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Gacha, new GachaData.BootParam(base.recommendInfo.info.id1));
					break;
				case GETTYPE.QUEST:
					MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.QuestArea, new QuestData.QuestAreaBootParam(base.recommendInfo.info.id1, base.recommendInfo.info.id2, 0));
					break;
				}
				break;
			}
		}
	}
}
