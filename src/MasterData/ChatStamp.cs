/*
 * Holds one chat stamp row: mid parsed as Int64, atlas and height parsed as Int32 from value
 * strings, and name kept as text. A key that is absent leaves its property unchanged.
 */
using System;
using System.Collections.Generic;

namespace MasterData
{
    public class ChatStamp : Base
    {
        public Int64 mid { get; protected set; }
        public String name { get; protected set; }
        public Int32 atlas { get; protected set; }
        public Int32 height { get; protected set; }

        public override void Init( IDictionary<string, object> data )
        {
            object value = null;

            // Unlike most records here, the reads are nested in a null check instead of returning
            // early. A null dictionary likewise leaves every property unset.
            if ( data != null )
            {
                if( data.TryGetValue( "mid", out value ) )
                {
                    this.mid = Int64.Parse( value.ToString() );
                }

                if( data.TryGetValue( "name", out value ) )
                {
                    this.name = value.ToString();
                }

                if( data.TryGetValue( "atlas", out value ) )
                {
                    this.atlas = Int32.Parse( value.ToString() );
                }

                if( data.TryGetValue( "height", out value ) )
                {
                    this.height = Int32.Parse( value.ToString() );
                }
            }
        }
    }
}
