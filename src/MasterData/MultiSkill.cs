/*
 * Holds one multi skill row: msid as long, name and info as text, and group and level as int. Init
 * reads keys only when the dictionary is non-null, so a null input leaves all fields at their
 * defaults, and an absent key leaves its field unchanged.
 */
using System.Collections.Generic;

namespace MasterData
{
    public class MultiSkill : Base
    {
        public long msid { get; protected set; }
        public string name { get; protected set; }
        public string info { get; protected set; }
        public int group { get; protected set; }
        public int level { get; protected set; }

        public override void Init(IDictionary<string, object> data)
        {
            object value;

            if ( data != null ) {
                if( data.TryGetValue( "msid", out value ) ) {
                    this.msid = long.Parse( value.ToString() );
                }

                if( data.TryGetValue( "name", out value ) ) {
                    this.name = value.ToString();
                }

                if( data.TryGetValue( "info", out value ) ) {
                    this.info = value.ToString();
                }

                if( data.TryGetValue( "group", out value ) ) {
                    // group and level are read independently, with no check between them.
                    this.group = int.Parse( value.ToString() );
                }

                if( data.TryGetValue( "level", out value ) ) {
                    this.level = int.Parse( value.ToString() );
                }
            }
        }
	}
}
