/// <summary>The scenes the event gacha, the home's event popup and the world map open for event and special quests
/// (SceneId.EventQuest, SceneId.EventQuestSelect, both with an EventQuestBootParam) hold the event quest area.</summary>
public class EventQuest : EventQuestArea
{
}

public class EventQuestSelect : EventQuestArea
{
}

namespace Scenes
{
	/// <summary>The scene the gacha's after-action opens for event or special quests (SceneId.Event, with an EventQuestBootParam);
	/// in a namespace, as files alias Event to Spine.Event.</summary>
	public class Event : EventQuestArea
	{
	}
}

/// <summary>The scene PopupSpecialQuestConfirm opens when quest points run short (SceneId.QuestAreaRecoveryQuestPoint) holds the recovery popup.</summary>
public class QuestAreaRecoveryQuestPoint : QuestAreaRecoveryQuestPointPopup
{
}
