using UnityEngine;

/// <summary>
/// What the icon lists (drag panels, selectors) ask of an icon, character or accessory alike:
/// its object, its components, and its selection and disabled state.
/// </summary>
public interface IconInterface
{
	Transform transform { get; }
	GameObject gameObject { get; }
	T GetComponent<T>();
	void SelectMark(int number, bool flash = false, float time = 1f);
	void DeselectMark();
	bool IsSelected();
	bool IsDisable();
	void Redraw();
}
