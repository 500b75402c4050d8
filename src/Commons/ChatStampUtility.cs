/*
 * Turns chat stamps written as [stamp:id] text into master-data entries and NGUI atlas sprites,
 * and keeps a recently-used order for the stamp picker. The constructor registers stamp atlas
 * bundles with the asset loader: either the atlas ids it is given, or every atlas found in master
 * data. TryToSetStampSprite later loads an atlas prefab from its bundle and caches it by atlas id.
 * The recently-used list is static, loaded lazily from PlayerPrefs as comma-separated ids, and
 * shared by all instances.
 */
namespace Commons
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using MasterData;
    using UnityEngine;

    /// <summary>
    /// スタンプ系ユーティリティ集約クラス
    /// </summary>
    internal class ChatStampUtility
    {
        #region Constant

        private const string assetNameFormat = "chat/stamp/{0}";
        /// <summary>
        /// PlayerPrefs key for the saved recent stamp ids, with the most recent first.
        /// </summary>
        private const string latest_stamps_key = "latest_stamps";

        #endregion

        #region Field

        private AssetBundleLoader loader;
        /// <summary>
        /// Atlas for each atlas id, filled on the first successful load so each prefab is loaded
        /// once per instance.
        /// </summary>
        private Dictionary<int, UIAtlas> atlasCache = new Dictionary<int, UIAtlas>();

        #endregion

        internal ChatStampUtility(AssetBundleLoader loader, IEnumerable<int> atlases = null)
        {
            this.loader = loader;
            if (atlases == null)
            {
                var stamps = MonoSingleton<DataManager>.instance.GetAllChatStamp();

                // Distinct, so a bundle shared by many stamps is registered once.
                var atlasIds = stamps.Select(cs => cs.atlas).Distinct().ToList();
                foreach (var id in atlasIds)
                {
                    this.loader.Add(string.Format(assetNameFormat, id));
                }
            }
            else
            {
                foreach (var id in atlases)
                {
                    this.loader.Add(string.Format(assetNameFormat, id));
                }
            }
        }

        internal static long GetValidStampMid(string rawText)
        {
            // Only the whole text [stamp:digits] passes. [stamp:12] yields 12 if master data has
            // stamp 12, while "[stamp:12] hi", "[stamp:]" or digits too large for a long yield 0.
            var chatStampRegex = new Regex("^\\[stamp:\\d*\\]$");
            var isMatched = chatStampRegex.IsMatch(rawText);

            if (!isMatched)
            {
                return 0;
            }

            long mid = 0;
            if (long.TryParse(rawText.Replace("[stamp:", string.Empty).Replace("]", string.Empty), out mid))
            {
                // 0 also covers ids that are not in master data, so callers can treat 0 as meaning
                // no stamp.
                return MonoSingleton<DataManager>.instance.GetChatStamp(mid) != null ? mid : 0;
            }
            return 0;
        }

        /// <summary>
        /// Returns the master-data height for valid stamp text and 0 for anything else.
        /// </summary>
        internal static int GetStampHeight(string rawText)
        {
            var mid = GetValidStampMid(rawText);
            if (mid == 0)
            {
                return 0;
            }

            return MonoSingleton<DataManager>.instance.GetChatStamp(mid).height;
        }

        /// <summary>
        /// Returns false and resets the sprite to a blank 2x2 when the text is not a known stamp,
        /// when the stamp has no positive atlas id, or when the atlas prefab can't be loaded.
        /// </summary>
        internal bool TryToSetStampSprite(string rawText, UISprite sprite)
        {
            var mid = GetValidStampMid(rawText);
            if (mid == 0)
            {
                this.InitializeSprite(sprite);
                return false;
            }

            var stamp = MonoSingleton<DataManager>.instance.GetChatStamp(mid);
            var atlasId = stamp.atlas;

            if (atlasId <= 0)
            {
                this.InitializeSprite(sprite);
                return false;
            }

            // アトラスなら解決
            UIAtlas atlas = null;
            if (this.atlasCache.ContainsKey(atlasId))
            {
                atlas = this.atlasCache[atlasId];
            }
            else
            {
                // NOTE: ダウンローダー生成の場合アセットバンドル名を受け取れないのでprefab名から生成する
                var prefabName = string.Format("ChatStamp{0}.prefab", atlasId);
                // Loads from the bundle the constructor registered under the same assetNameFormat
                // name.
                var obj = this.loader.LoadObject(string.Format(assetNameFormat, atlasId), prefabName) as GameObject;
                if (obj == null)
                {
                    this.InitializeSprite(sprite);
                    return false;
                }

                atlas = obj.GetComponent<UIAtlas>();
                this.atlasCache.Add(atlasId, atlas);
            }

            sprite.atlas = atlas;
            // Sprites in a stamp atlas are named by the stamp id.
            sprite.spriteName = mid.ToString();
            sprite.MakePixelPerfect();
            return true;
        }

        private void InitializeSprite(UISprite sprite)
        {
            sprite.atlas = null;
            sprite.spriteName = string.Empty;
            // The blank sprite keeps a 2x2 size, so a missing stamp takes almost no space.
            sprite.height = sprite.width = 2;
        }

        #region static method

        /// <summary>
        /// 最近使用されたスタンプIDのリスト
        /// </summary>
        private static List<long> usedStampList;

        /// <summary>
        /// Moves the id to the front of the recent list, dropping any earlier copy, then saves the
        /// whole list. For example, 5,3,9 with 3 used becomes 3,5,9.
        /// </summary>
        internal static void SetLastUsedStampId(long usedStampId)
        {
            if (usedStampList == null)
            {
                // Read from PlayerPrefs only on first use; with no saved ids the list starts
                // empty.
                var usedStampIdsString = PlayerPrefs.GetString(latest_stamps_key, string.Empty);
                var splittedIds = usedStampIdsString.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
                usedStampList = splittedIds.Select(long.Parse).ToList();
            }

            usedStampList.RemoveAll(id => id == usedStampId);
            usedStampList.Insert(0, usedStampId);
            PlayerPrefs.SetString(latest_stamps_key, string.Join(",", usedStampList.Select(id => id.ToString()).ToArray()));
        }

        /// <summary>
        /// 最近使用したスタンプ順でスタンプIDを取得する
        /// </summary>
        internal static IEnumerable<long> GetStampIdsOrderByDescendingUsedTime(IEnumerable<long> useableIds)
        {
            if (usedStampList == null)
            {
                var usedStampIdsString = PlayerPrefs.GetString(latest_stamps_key, string.Empty);
                var splittedIds = usedStampIdsString.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
                usedStampList = splittedIds.Select(long.Parse).ToList();
            }

            // 使用可能なIDと直接使用したIDとの共通要素を取って保持。使用順に並ぶようになる
            var intersected = usedStampList.Intersect(useableIds);

            // 使用可能なIDから共通要素を除いた残りを使用順序にかかわらずおく。
            var leftStampIds = useableIds.Except(usedStampList).OrderBy(id => id);
            // The result is lazy and reads usedStampList only when enumerated; StampListView.Init
            // turns it into lists right away.
            return intersected.Concat(leftStampIds);
        }

        #endregion
    }

}
