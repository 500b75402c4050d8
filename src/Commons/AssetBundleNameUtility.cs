/*
 * Builds asset bundle paths for event banners, backgrounds and notice atlases, and uses a path
 * under the collaboration's folder when a positive collaboration id is given.
 */
namespace Commons
{
    internal class AssetBundleNameUtility
    {
        internal static string GetEventSmallBanner(int eventId, int collaboId = 0)
        {
            // Both ids always reach string.Format, but the default path uses only {1}. Example:
            // eventId 5 with collaboId 3 gives "collabo/3/banner/small/5"; with 0 or a negative id
            // it gives "event/banner/small/5".
            var abPath = "event/banner/small/{1}";
            if (collaboId > 0)
            {
                abPath = "collabo/{0}/banner/small/{1}";
            }

            return string.Format(abPath, collaboId, eventId);
        }
        
        internal static string GetEventLargeBanner(int eventId, int collaboId = 0)
        {
            var abPath = "event/banner/large/{1}";
            if (collaboId > 0)
            {
                abPath = "collabo/{0}/banner/large/{1}";
            }

            return string.Format(abPath, collaboId, eventId);
        }

        internal static string GetBackGroundTexture(int bgid, int collaboId = 0)
        {
            // Example: bgid 2 gives "common_bg/common_bg_2"; with collaboId 4 it gives
            // "collabo/4/common_bg_2".
            var abPath = "common_bg/common_bg_{1}";
            if (collaboId > 0)
            {
                abPath = "collabo/{0}/common_bg_{1}";
            }

            return string.Format(abPath, collaboId, bgid);
        }

        internal static string GetDynamicNoticeAtlas(int noticeId, int collaboId = 0)
        {
            var abPath = "common/notice/dynamic/{1}";
            if (collaboId > 0)
            {
                abPath = "collabo/{0}/notice/dynamic/{1}";
            }
            
            return string.Format(abPath, collaboId, noticeId);
        }
    }
}
