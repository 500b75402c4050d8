/*
 * Turns a count of seconds into localized text in the single largest fitting unit, dropping the
 * remainder.
 */
namespace LinkField
{
    static class Utility
    {
        internal static string ConvertToTextFromSecond(double second)
        {
            // Fractions are dropped by the int cast.
            return ConvertToTextFromSecond((int)second);
        }

        internal static string ConvertToTextFromSecond(long second)
        {
            return ConvertToTextFromSecond((int)second);
        }

        /// <summary>
        /// 59 seconds stays in seconds; 3599 gives 59 minutes, 3600 gives 1 hour and 90000 gives 1
        /// day. Negative values fall into the seconds branch.
        /// </summary>
        internal static string ConvertToTextFromSecond(int second)
        {
            if (second < 60)
            {
                return Localization.Format("CMN_SECONDS_UNIT_FORMAT", second);
            }
            else if (second < 60 * 60)
            {
                return Localization.Format("CMN_MINUTES_UNIT_FORMAT", second / 60);
            }
            else if (second < 60 * 60 * 24)
            {
                return Localization.Format("CMN_HOURS_UNIT_FORMAT", second / (60 * 60));
            }
            else
            {
                return Localization.Format("CMN_DAYS_UNIT_FORMAT", second / (60 * 60 * 24));
            }
        }
    }
}
