/*
 * Root type for master data records filled from a key-value dictionary.
 */
using System.Collections.Generic;

namespace MasterData
{
    public abstract class Base
    {
        public abstract void Init(IDictionary<string, object> data);
    }
}
