/*
 * Holds one profile row: id, height and weight as Int32, and love, hate, hobby and info as text.
 * Init returns on a null dictionary, reads each key independently, and leaves a property at its
 * current value when its key is missing.
 */
using System;
using System.Collections.Generic;

namespace MasterData
{
    public class MikoProfile : Base
    {
        public Int32 id { get; protected set; }
        public Int32 height { get; protected set; }
        public Int32 weight { get; protected set; }
        public String love { get; protected set; }
        public String hate { get; protected set; }
        public String hobby { get; protected set; }
        public String info { get; protected set; }
        
        public override void Init( IDictionary<string, object> data )
        {
            if ( data == null )
            {
                return;
            }
            
            object value;
            
            if ( data.TryGetValue( "id", out value ) )
            {
                this.id = Int32.Parse( value.ToString() );
            }
            
            // Int32.Parse on the string form accepts a boxed integer or numeric text alike. A
            // value such as 158.5 throws FormatException, which leaves id set and the fields after
            // it unread.
            if ( data.TryGetValue( "height", out value ) )
            {
                this.height = Int32.Parse( value.ToString() );
            }
            
            if ( data.TryGetValue( "weight", out value ) )
            {
                this.weight = Int32.Parse( value.ToString() );
            }
            
            if ( data.TryGetValue( "love", out value ) )
            {
                this.love = value.ToString();
            }
            
            if ( data.TryGetValue( "hate", out value ) )
            {
                this.hate = value.ToString();
            }
            
            if ( data.TryGetValue( "hobby", out value ) )
            {
                this.hobby = value.ToString();
            }
            
            if ( data.TryGetValue( "info", out value ) )
            {
                this.info = value.ToString();
            }
        }
    }
}
