/*
 * Turns the card_list response dictionary into GachaDetailData. Every key is optional; a missing
 * key leaves the field at its default. Keys are read in a fixed order, and mode is read before
 * card_list because the select flag passed to GachaDetailRare.GetChunkList depends on it. Numeric
 * fields go through int.Parse, which throws when the value is not an integer string.
 */
using System.Collections.Generic;
using System.Linq;

///<summary>
///	ガチャ詳細データ
///</summary>

namespace GachaData
{

internal class GachaDetailData
{
	/// <summary>
	/// ガチャID
	/// </summary>
	internal int gid;

	/// <summary>
	/// バナーデータ
	/// </summary>
	internal QuestData.BannerData	banner;

	/// <summary>
	/// 直バナーフラグ
	/// </summary>
	internal bool	directBanner;

	/// <summary>
	/// レア度リスト
	/// </summary>
	internal List<GachaDetailRare>	rares = new List<GachaDetailRare>();

	/// <summary>
	/// モード
	/// </summary>
	internal DetailMode	mode;

	/// <summary>
	/// レート表示用データ
	/// </summary>
	internal GachaRatingData	rating;

	/// <summary>
	/// 選択中のアイテムデータ
	/// </summary>
	internal GachaItemData	selected;

	internal string caution;

	internal GachaDetailData(BonusData.Loaders loaders, IDictionary<string, object> dic)
	{
		object obj;

		if(dic.TryGetValue("gid", out obj)) {
			gid = int.Parse(obj.ToString());
		}

		if(dic.TryGetValue("mode", out obj)) {
			mode = (DetailMode)int.Parse(obj.ToString());
		}

		if(dic.TryGetValue("banner", out obj)) {
			banner = new QuestData.BannerData(obj as Dictionary<string, object>);
		}

		if(dic.TryGetValue("card_list", out obj)) {
            var tmp = rares.AsEnumerable();
            foreach (var rare in obj as object[])
            {
            	// Each server rarity entry may yield several chunks; they are appended in server
            	// order after any existing rares.
            	tmp = tmp.Concat(GachaDetailRare.GetChunkList(loaders, rare as IDictionary<string, object>, mode == DetailMode.Select));
            }
            rares = tmp.ToList();
        }

		if(dic.TryGetValue("directbanner", out obj)) {
			// Only the value 1 counts as a direct banner; any other number means the bundle
			// banner.
			directBanner = int.Parse(obj.ToString()) == 1;
		}

		if(dic.TryGetValue("rate_info", out obj)) {
			rating = new GachaRatingData(loaders, obj as IDictionary<string, object>);
		}

		if(dic.TryGetValue("selected", out obj)) {
			selected = new GachaItemData(loaders, 60, obj as IDictionary<string, object>);
		}

		if(dic.TryGetValue("caution", out obj)) {
			caution = obj.ToString();
		}
	}
}


/// <summary>
/// defaultId is 0 when no id is given.
/// </summary>
class BootParam
{
	internal int defaultId;

	internal BootParam(int id = 0)
	{
		defaultId = id;
	}
}

}
