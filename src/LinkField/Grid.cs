/*
 * Holds one cell of the field grid, parsed from a server dictionary: an attack count, a status
 * code and an option string. Each value is read only when its key is present and is otherwise left
 * at its default. The field status builds these cells on reload and marks the most recently
 * attacked cell through LastAttacked.
 */
namespace LinkField
{
    class Grid
    {
        internal enum STATUS
        {
            UNKNOWN                         = 0,
            DEFEATED                        = 1,
            BOSS_DEFEATED                   = 2,
            NPC                             = 3,
            SPARK                           = 10,
            STUN                            = 11,
            HEAL                            = 12,
            JAMMER                          = 13,
            STUNTRAP                        = 14,
            UNDEFINED                       = 999,
        }

        internal int atkCount { get; private set; }
        internal STATUS status { get; private set; }
        internal string opt { get; private set; }

        private Grid() {}

        /// <summary>
        /// Each present value is turned into text and parsed, so a non-numeric "atk" or "sts"
        /// throws FormatException, while a number outside the enum still casts without error.
        /// </summary>
        internal Grid(System.Collections.Generic.IDictionary<string, object> data)
        {
            // 倒した数
            object val;
            if (data.TryGetValue("atk", out val))
            {
                atkCount = int.Parse(val.ToString());
            }
            if (data.TryGetValue("sts", out val))
            {
                status = (STATUS)int.Parse(val.ToString());
            }
            if (data.TryGetValue("opt", out val))
            {
                opt = val.ToString();
            }
            isLastAttacked = false;
        }

        /// <summary>
        /// The flag can only be switched on; a newly parsed cell starts with it off.
        /// </summary>
        internal bool isLastAttacked { get; private set; }
        internal void LastAttacked()
        {
            isLastAttacked = true;
        }

        /// <summary>
        /// Builds a new instance on every read, so callers never share one placeholder.
        /// </summary>
        internal static Grid INITIAL
        {
            get
            {
                var val = new Grid();
                val.atkCount = 0;
                val.status = STATUS.UNKNOWN;
                val.opt = string.Empty;
                return val;
            }
        }
    }
}
