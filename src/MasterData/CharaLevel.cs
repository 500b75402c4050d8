/*
 * Holds one character level row: exp, level and slot, each parsed as Int32 from the string form of
 * a dictionary value. Init leaves a property at its prior value when its key is absent, and
 * returns at once on a null dictionary.
 */
using System;
using System.Collections.Generic;

namespace MasterData
{
    public class CharaLevel : Base
    {
        public Int32 exp { get; protected set; }
        public Int32 level { get; protected set; }
        public Int32 slot { get; protected set; }
        
        public override void Init( IDictionary<string, object> data )
        {
            if ( data == null )
            {
                return;
            }
            
            object value;
            
            if ( data.TryGetValue( "exp", out value ) )
            {
                this.exp = Int32.Parse( value.ToString() );
            }
            
            if ( data.TryGetValue( "level", out value ) )
            {
                this.level = Int32.Parse( value.ToString() );
            }
            
            if ( data.TryGetValue( "slot", out value ) )
            {
                this.slot = Int32.Parse( value.ToString() );
            }
        }
    }
}
