/*
 * Builds a display title from two title master records. The first record supplies name, rank and
 * color when its type is 1 or 2. The second fills in when no name is set yet (type 1), or appends
 * its name and adds its rank (type 4). The name getter returns the text wrapped in a hex color tag
 * unless the color is white.
 */
using System.Collections.Generic;
using UnityEngine;

public class TitleData
{
	private MasterData.Title t1;
	private MasterData.Title t2;

	public int rank;

	private Color _color = Color.white;
	private string _name = string.Empty;
	private string _colordName = "[ffffff][-]";

	public TitleData(int id1, int id2)
	{
		t1 = MonoSingleton<DataManager>.instance.GetTitleMaster(id1);
		t2 = MonoSingleton<DataManager>.instance.GetTitleMaster(id2);

		//1と2は必ずFIXかFRONTのどっちかが入るはず
		if( t1 != null )
		{
			if( t1.type == 1 || t1.type == 2 )
			{
				this.name = t1.name;
				rank = t1.rank;
				color = t1.color;
			}
		}

		//2が次点で優先される
		if( t2 != null )
		{
			if( t2.type == 1 && string.IsNullOrEmpty(_name) )
			{
				this.name = t2.name;
				rank = t2.rank;
				color = t2.color;
			}
			else if( t2.type == 4 )
			{
				// A type 4 record keeps the color taken from the first record.
				name    = _name + t2.name;
				rank   += t2.rank;
			}
		}

		// A rank of 0, including when neither record applies, becomes 1.
		if( rank == 0 ) rank = 1;
	}

	[System.Flags]
	public enum TYPE
	{
		NONE	= 0,
		FIX		= 1,
		FRONT	= 2,
		BACK	= 4,
		ALL		= (FIX | FRONT | BACK),
	}

	public string name
	{
		get{ return _colordName;  }
		private set{ _name = value; BuildName(_name, _color); }
	}

	private Color color
	{
		get{ return _color; }
		set{ _color = value; BuildName(_name, _color); }
	}


	/// <summary>
	/// For example, red (255,0,0) with name "Hero" gives "[ff0000]Hero[-]".
	/// </summary>
	private void BuildName( string s, Color32 c )
	{
		if( c != Color.white )
		{
			_colordName = string.Format( "[{0}]{1}[-]", string.Format ("{0:x2}{1:x2}{2:x2}", c.r, c.g, c.b), s );
		}
		else
		{
			_colordName = s;
		}
	}

	public MasterData.Title front { get{ return t1; } }
	public MasterData.Title back { get{ return t2; } }

	public enum SORT
	{
		NO,
		NAME,
		RANK,
		COUNT,
	}

	public enum SORTDIR
	{
		ASC,
		DSC,
	}

	public static TitleData GetTitle(int id1, int id2)
	{
		return new TitleData(id1, id2);
	}

	public static Dictionary<long, MasterData.Title> GetTitleMaster()
	{
		return MonoSingleton<DataManager>.instance.GetTitleMaster();
	}

}
