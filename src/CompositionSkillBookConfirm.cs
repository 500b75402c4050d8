/*
 * Shows a confirmation list of the ability and skill books from a composition result. Show gathers
 * both book lists into itemData, queues each book's master id on a shared icon asset and starts
 * the loader. OnLoadAsset then fills the scroll view, and OnInitializeItem binds each row to
 * itemData by its real index. Pressing OK invokes the stored callback, and Hide deactivates the
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompositionSkillBookConfirm : MonoBehaviour
{
	private void Awake()
	{
		this.scrollView.GetComponent<UIScrollContent>().SaveCurrentPosition();
	}

	public void Show(CompositionResult parent, CompositionSkillBookConfirm.OnSkillBookCallback callback)
	{
		this.parent = parent;
		this.onFinish = callback;
		// The icon asset is built once per component and reused on later Show calls.
		if (this.charAsset == null)
		{
			this.charAsset = new CharacterIconAsset(this.loader);
		}
		// Clearing both the loader and itemData first keeps a repeated Show from carrying over
		// books from an earlier result.
		this.loader.Clear();
		this.itemData.Clear();
		foreach (CompositionData.SkillBookInfo skillBookInfo in parent.exeData.ability_books)
		{
			CompositionData.SkillBookInfo skillBookInfo2 = skillBookInfo;
			CharacterIconBase.Data data = new CharacterIconBase.Data();
			data.mid = skillBookInfo.mid;
			data.attr = skillBookInfo.master.attr;
			data.rare = skillBookInfo.master.rare;
			skillBookInfo2.iconData = data;
			this.charAsset.AddLoadMasterId(skillBookInfo.mid);
			this.itemData.Add(skillBookInfo);
		}
		// Skill books are appended after ability books, so with 2 ability books the first skill
		// book sits at index 2.
		foreach (CompositionData.SkillBookInfo skillBookInfo3 in parent.exeData.skill_books)
		{
			CompositionData.SkillBookInfo skillBookInfo4 = skillBookInfo3;
			CharacterIconBase.Data data2 = new CharacterIconBase.Data();
			data2.mid = skillBookInfo3.mid;
			data2.attr = skillBookInfo3.master.attr;
			data2.rare = skillBookInfo3.master.rare;
			skillBookInfo4.iconData = data2;
			this.charAsset.AddLoadMasterId(skillBookInfo3.mid);
			this.itemData.Add(skillBookInfo3);
		}
		this.loader.Load(true);
	}

	public void OnLoadAsset()
	{
		base.gameObject.SetActive(true);
		UIScrollContent component = this.scrollView.GetComponent<UIScrollContent>();
		component.ResetAll();
		component.onInitializeItem = new UIScrollContent.OnInitializeItem(this.OnInitializeItem);
		component.minIndex = 0;
		// An empty list gives 0, otherwise the last index, so 5 books give the range 0 to 4.
		component.maxIndex = ((this.itemData.Count <= 0) ? 0 : (this.itemData.Count - 1));
		// At most 10 rows are created, so with 25 books only 10 objects exist, first bound to real
		// indices 0 to 9.
		int num = Math.Min(this.itemData.Count, 10);
		for (int i = 0; i < num; i++)
		{
			GameObject gameObject = NGUITools.AddChild(this.scrollView.gameObject, this.itemPrefab);
			CompositionSkillBookItem component2 = gameObject.GetComponent<CompositionSkillBookItem>();
			component2.asset = this.charAsset;
			this.OnInitializeItem(gameObject, 0, i);
		}
		component.SortBasedOnScrollMovement();
		this.scrollView.ResetPosition();
		this.slider.value = 0f;
	}

	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		CompositionSkillBookItem component = obj.GetComponent<CompositionSkillBookItem>();
		// realIndex must lie within itemData, or the list indexer throws.
		component.data = this.itemData[realIndex];
	}

	public void OnPressOk()
	{
		if (this.onFinish != null)
		{
			this.onFinish();
		}
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public CompositionSkillBookConfirm.OnSkillBookCallback onFinish;

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UISlider slider;

	[SerializeField]
	private GameObject itemPrefab;

	private CompositionResult parent;

	private CharacterIconAsset charAsset;

	private List<CompositionData.SkillBookInfo> itemData = new List<CompositionData.SkillBookInfo>();

	public delegate void OnSkillBookCallback();
}
