/*
 * Fills one labelled horizontal row of character icons. Each entry gets an icon in the grid wired
 * to the shared click callback. The grid is then laid out, the view scrolled to its start and the
 * slider set to 0.
 */
using UnityEngine;

public class SkillDetailHorizontalScrollViewPrefab : MonoBehaviour
{
	[SerializeField] private UILabel descLabel;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private UIGrid grid;
	[SerializeField] private UISlider slider;
	[SerializeField] private GameObject prefab;

	internal void Init(string descText, System.Collections.Generic.List<CharacterIconBase.Data> data, CharacterIconAsset iconAsset, CharacterIconBase.OnClickCallback del)
	{
		descLabel.text = descText;

		for (int i = 0; i < data.Count; i++)
		{
			GameObject obj = NGUITools.AddChild(grid.gameObject, prefab);
			CharacterIconBase icon = obj.GetComponent<CharacterIconBase>();

			icon.Init(data[i], iconAsset, null);

            icon.onClickCallback = del;
		}

		grid.Reposition();
		scrollView.ResetPosition();

		slider.value = 0f;
	}
}
