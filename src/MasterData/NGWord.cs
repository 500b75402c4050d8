/*
 * Holds a single ngword string from a row. A null dictionary or a missing key leaves it null.
 */
using System;
using System.Collections.Generic;

namespace MasterData
{
    public class NGWord : Base
    {
        public String ngword { get; protected set; }

        public override void Init( IDictionary<string, object> data )
        {
            object value = null;

            if ( data != null && data.TryGetValue( "ngword", out value ) )
            {
                this.ngword = value.ToString();
            }
        }
    }
}
