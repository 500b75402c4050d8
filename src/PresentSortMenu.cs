/*
 * Sort popup for the present list, built from three toggle groups for order, sort type and filter.
 * Each time it is enabled, it copies the active tab view's sort type, order and filter into the
 * buttons, or hides itself if there is no active tab view. On OK it reads the active toggle of
 * each group and passes the three values to the present root, then closes. Choosing the item,
 * battle ticket or other filter disables the rarity sort button and switches to the default sort.
 */
using UnityEngine;
using System.Collections.Generic;

public class PresentSortMenu : MonoBehaviour
{
    /// <summary>
    /// These numbers must match the group set on the UIToggle components, since GetActiveToggle
    /// looks toggles up by them.
    /// </summary>
    private static int ORDER_GROUP = 1;
    private static int TYPE_GROUP = 2;
    private static int FILTER_GROUP = 3;

	[SerializeField] private Present presentRoot;
	[SerializeField] private UILabel itemToggleLabel;
    [SerializeField] private UILabel cautionLabel;
    [SerializeField] private UIToggle defaultSortToggle;
    [SerializeField] private PresentSortButtonType raritySortButton;
    [SerializeField] private List<PresentSortButtonType> sortBtns = new List<PresentSortButtonType>();
    [SerializeField] private List<PresentOrderType> orderBtns = new List<PresentOrderType>();
    [SerializeField] private List<PresentFilterType> filterBtns = new List<PresentFilterType>();

    public enum TYPE
    {
        NONE,
        TIMELIMIT,
        RARE
    }
	
	void OnEnable()
	{
		this.init();
	}
	
	//先に表示されているページのソート状態を読み取りチェックボックス表示を初期化
	public void init()
	{
		if ( presentRoot.ActiveTabView == false ) 
		{
			this.gameObject.SetActive(false);
			return;
		}
		
		foreach (PresentSortButtonType btn in sortBtns)
		{
			btn.Set(presentRoot.ActiveTabView.SortType);
		}
		
		foreach (PresentOrderType btn in orderBtns)
		{
			btn.Set(presentRoot.ActiveTabView.SortOrder);
		}
		
		foreach (PresentFilterType btn in filterBtns)
		{
			btn.Set(presentRoot.ActiveTabView.SortFilter);
		}
		
		this.SetFilterStatus(presentRoot.ActiveTabView.SortFilter);
	}

	public void OnClickOk ()
    {
        var toggle = UIToggle.GetActiveToggle(TYPE_GROUP);
        if (toggle != null)
        {
            OnClickType(toggle.GetComponent<PresentSortButtonType>().type);
        }
	}

    public void OnClickType(PresentSortMenu.TYPE type)
    {
        // Expects each of the order and filter groups to have an active toggle carrying the
        // matching component.
        UIToggle tmpToggle = UIToggle.GetActiveToggle(ORDER_GROUP);
        PresentOrderType orderVo = tmpToggle.GetComponent<PresentOrderType>();
        PresentOrderType.ORDER order = orderVo.Value;
        tmpToggle = UIToggle.GetActiveToggle(FILTER_GROUP);
        PresentFilterType filterVo = tmpToggle.GetComponent<PresentFilterType>();
        PresentFilterType.FILTER filter = filterVo.Value;

		presentRoot.ChangeSortSettings(type, order, filter);
		presentRoot.closeSortPopup();
	}
	
	public void OnClickOuter()
	{
		presentRoot.closeSortPopup();
	}


	//アイテムフィルタで使用中のアレのアイテム名を表示
	public void SetItemLabelText(PresentData.ItemFilter itemFilter)
	{
		this.itemToggleLabel.text = itemFilter.toggleName;
		// The filter's name fills the second bracket of the caution that rarity order is
		// unavailable for those filters.
		this.cautionLabel.text = string.Format("※[レア順]は[アイテム][{0}]\n[その他]では使用できません", itemFilter.name);
	}
    
    public void OnChangeFilter()
    {
        var tmpToggle = UIToggle.GetActiveToggle(FILTER_GROUP);
        if(tmpToggle == null)
        {
            return;
        }
        PresentFilterType filterVo = tmpToggle.GetComponent<PresentFilterType>();
        this.SetFilterStatus(filterVo.Value);
    }
    
    private void SetFilterStatus(PresentFilterType.FILTER filter)
    {
        var isDisable = false;
        switch(filter)
        {
        case PresentFilterType.FILTER.ITEM:
        case PresentFilterType.FILTER.BATTLETICKET:
        case PresentFilterType.FILTER.OTHER:
            isDisable = true;
            break;
        }
        
        raritySortButton.DisableButton(isDisable);
        
        if(isDisable)
        {
            // This also runs from init, so opening the popup on such a filter already shows the
            // default sort chosen.
            defaultSortToggle.value = true;
        }
    }
}
