/*
 * Fills a special quest's result panel with the reached area, surviving characters, total battle
 * turns and event rank from a Rank record. Show activates the panel, and OnClickDone reports
 * completion through onFinished.
 */
using UnityEngine;

public class QuestResultSpecialLastView : MonoBehaviour
{
    public delegate void OnFinishedCallback();
    public OnFinishedCallback onFinished;

    [SerializeField] private UILabel reachedAreaName;
    [SerializeField] private UILabel numOfAliveCharacter;
    [SerializeField] private UILabel numOfBattleTurn;
    [SerializeField] private UILabel eventRank;
    
    QuestData.Loaders loaders;
    QuestData.SpecialData.Rank data;

    public void AddAssets(QuestData.Loaders loaders, QuestData.SpecialData.Rank data)
    {
        // A null record returns early and keeps any previously stored loaders and data.
        if (data == null)	return;
        
        this.loaders = loaders;
        this.data = data;
    }

    public void OnLoadAssets(QuestData.Loaders loaders, QuestData.SpecialData.Rank data)
    {
        if (data == null)	return;

        reachedAreaName.text = data.areaName;
        numOfAliveCharacter.text = Localization.Format("QST_RESULT_CHARA_FORMAT", data.aliveNum);
        numOfBattleTurn.text = Localization.Format("QST_RESULT_TOTAL_TURN_FORMAT", data.turnNum);
        eventRank.text = Localization.Format("QST_RESULT_EVENT_RANK_FORMAT", data.rank);
        // A rank of zero or below hides the rank label; its text is still set first.
        eventRank.gameObject.SetActive(data.rank > 0);
     }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void OnClickDone()
    {
        // With no callback assigned, the click does nothing.
        if (onFinished != null)
        {
            onFinished.Invoke();
        }
    }
}
