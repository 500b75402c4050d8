/*
 * Builds the three rate tables shown by the rating tabs from the rate_info dictionary. The normal
 * and special lists are built the same way: an optional notice, then group rates, then single
 * rates sorted by rarity descending, then category, then rate descending, then id, with a rarity
 * border row before each new rarity. The total for a list is read before its single rates because
 * every SingleRateData receives it. A selmid value then updates the matching single rates with a
 * selection rate. The others list ends with an official statement row.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GachaData
{


public class GachaRatingData
{
    internal List<GachaRatingListItemData> normalRates = new List<GachaRatingListItemData>();
    internal List<GachaRatingListItemData> specialRates = new List<GachaRatingListItemData>();
    internal List<GachaRatingListItemData> others = new List<GachaRatingListItemData>();

    internal GachaRatingData(BonusData.Loaders loaders, IDictionary<string, object> data)
    {
        normalRates.Clear();
        specialRates.Clear();
        others.Clear();

        object obj;
        object rateObj;
        if (data.TryGetValue("nms_notice", out obj))
        {
            normalRates.Add(new GachaRatingListItemData(RateType.ANNOUNCEMENT, obj.ToString()));
        }
        if (data.TryGetValue("rates", out obj))
        {
            // The Select is stored unevaluated, so new GroupRateData objects are built each time
            // this entry's sequence is enumerated.
            normalRates.Add(new GachaRatingListItemData(RateType.GROUP_RATE, (obj as object[]).Select(o => new GroupRateData(o as IDictionary<string, object>))));
        }


        // A missing total stays 0 and is still passed to every SingleRateData.
        int nmTotalRate = 0;
        if (data.TryGetValue("nms_total", out obj))
        {
            nmTotalRate = int.Parse(obj.ToString());
        }
        if (data.TryGetValue("nms_rates", out rateObj))
        {

            var sorted = (rateObj as object[])
                .Select(o => new SingleRateData(loaders, o as IDictionary<string, object>, nmTotalRate))
                .OrderByDescending(d => d.rarity)
                .ThenBy(d => d.category)
                .ThenByDescending(d => d.rate)
                .ThenBy(d => d.id);
            int rarity = 1234567890;
            // Border rows are inserted on each rarity change; e.g. sorted rarities 5, 5, 4 give
            // border 5, rate, rate, border 4, rate.
            foreach (var srd in sorted)
            {
                if (rarity != srd.rarity)
                {
                    rarity = srd.rarity;
                    normalRates.Add(new GachaRatingListItemData(RateType.BORDER_RARITY, srd.rarity));

                }
                normalRates.Add(new GachaRatingListItemData(RateType.SINGLE_RATE, srd));
            }
        }

        if (data.TryGetValue("sps_notice", out obj))
        {
            specialRates.Add(new GachaRatingListItemData(RateType.ANNOUNCEMENT, obj.ToString()));
        }
        if (data.TryGetValue("sp_rates", out obj))
        {
            specialRates.Add(new GachaRatingListItemData(RateType.GROUP_RATE, (obj as object[]).Select(o => new GroupRateData(o as IDictionary<string, object>))));
        }

        int spTotalRate = 0;
        if (data.TryGetValue("sps_total", out obj))
        {
            spTotalRate = int.Parse(obj.ToString());
        }
        if (data.TryGetValue("sps_rates", out rateObj))
        {

            var sorted = (rateObj as object[])
                .Select(o => new SingleRateData(loaders, o as IDictionary<string, object>, spTotalRate))
                .OrderByDescending(d => d.rarity)
                .ThenBy(d => d.category)
                .ThenByDescending(d => d.rate)
                .ThenBy(d => d.id);
            int rarity = 1234567890;
            foreach (var srd in sorted)
            {
                if (rarity != srd.rarity)
                {
                    rarity = srd.rarity;
                    specialRates.Add(new GachaRatingListItemData(RateType.BORDER_RARITY, srd.rarity));

                }
                specialRates.Add(new GachaRatingListItemData(RateType.SINGLE_RATE, srd));
            }
        }
        // Entries match on mid among SINGLE_RATE rows only, and every match is updated; nm_selrate
        // applies to the normal list and sp_selrate to the special list, each with its own total.
        if (data.TryGetValue("selmid", out obj))
        {
            Debug.LogError(obj.ToString());
            // long.Parse throws when selmid is not an integer string.
            long selmid = long.Parse(obj.ToString());
            if (data.TryGetValue("nm_selrate", out obj))
            {
                Debug.LogError(obj.ToString() + "/" + nmTotalRate);
                var selectedRate = normalRates.Where(rate => rate.rateType == RateType.SINGLE_RATE).Select(rate => rate.obj as SingleRateData);
                foreach (var selected in selectedRate)
                {
                    if (selected.mid == selmid)
                    {
                        selected.UpdateForSelection(obj.ToString(), nmTotalRate);
                    }
                }

            }
            if (data.TryGetValue("sp_selrate", out obj))
            {
                Debug.LogError(obj.ToString() + "/" + spTotalRate);
                var selectedRate = specialRates.Where(rate => rate.rateType == RateType.SINGLE_RATE).Select(rate => rate.obj as SingleRateData);
                foreach (var selected in selectedRate)
                {
                    if (selected.mid == selmid)
                    {
                        selected.UpdateForSelection(obj.ToString(), spTotalRate);
                    }
                }
            }
        }

        if (data.TryGetValue("msg", out obj))
        {
            others.Add(new GachaRatingListItemData(RateType.BORDER, obj.ToString()));
        }

        {
            string str = string.Empty;

            if (data.TryGetValue("caution", out obj))
            {
                str = obj.ToString();
            }
            // This row is always added, with an empty string when no caution is given, so the
            // others list is never empty.
            others.Add(new GachaRatingListItemData(RateType.OFFICIAL_STATEMENT, str));
        }
    }
}

}
