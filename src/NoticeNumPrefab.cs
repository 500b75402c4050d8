/*
 * Shows a badge with a count, written as "99+" above 99, or with a short mark in a larger font;
 * the badge sprite hides for counts of zero or less, or for an empty mark.
 */
using UnityEngine;

public class NoticeNumPrefab : MonoBehaviour {
	
	[SerializeField] private UISprite _sprite;
	[SerializeField] private UILabel _label;
	private int _num;
	
	public int Num
	{
		get
		{
			return _num;
		}
	}
	
	public void Init(int num)
	{
		_num = num;
		
		if (num <= 99)
		{
			_label.text = num.ToString();
		}
		else
		{
			_label.text = "99+";
		}
        _label.fontSize = 20;
        _sprite.gameObject.SetActive(num > 0);
	}

    public void Init(string mark)
	{
		_label.text = mark;
        _label.fontSize = 28;
        _sprite.gameObject.SetActive(!string.IsNullOrEmpty(mark));
	}
}
