/*
 * Holds one item row: id, type, sort order, text fields, icon, and an effect type and value. Each
 * number is an int parsed from the value's string form, and each text is copied as is. Init skips
 * absent keys and returns at once on null.
 */
using System;
using System.Collections.Generic;

namespace MasterData
{
    public class Item : Base
    {
        /// <summary>
        /// Init does not use this enum: the type property stays a plain int, so comparing the two
        /// needs a cast, for example (int)Type.QUEST equals 1.
        /// </summary>
        public enum Type
        {
            ALL = 0,
            QUEST = 1,
        }
        
        public int id{ get; protected set; }
        public int type { get; protected set; }
        public int sort { get; protected set; }
        public string name { get; protected set; }
        public string info { get; protected set; }
        public string desc { get; protected set; }
        public int icon { get; protected set; }
        public int ef_type { get; protected set; }
        public int ef_value { get; protected set; }

		public override void Init( IDictionary<string, object> data )
		{
			if( data == null ) {
				return ;
			}
			
			object value  ;
			
			if( data.TryGetValue( "id", out value ) ) {	
				this.id = int.Parse( value.ToString() ) ;
			}
			
			if( data.TryGetValue( "type", out value ) ) {
				this.type = int.Parse( value.ToString() ) ;
			}
			
			if( data.TryGetValue( "sort", out value ) ) {
				this.sort = int.Parse( value.ToString() ) ;
			}
			
			if( data.TryGetValue( "name", out value ) ) {
				this.name = value.ToString() ;
			}
			
			if( data.TryGetValue( "info", out value ) ) {
				this.info = value.ToString() ;
			}
			
			if( data.TryGetValue( "desc", out value ) ) {
				this.desc = value.ToString() ;
			}
			
			if( data.TryGetValue( "icon", out value ) ) {
				this.icon = int.Parse( value.ToString() ) ;
			}
			
			if( data.TryGetValue( "ef_type", out value ) ) {
				this.ef_type = int.Parse( value.ToString() ) ;
			}
			
			// ef_value is read separately from ef_type, and neither is checked against the other.
			if( data.TryGetValue( "ef_value", out value ) ) {
				this.ef_value = int.Parse( value.ToString() ) ;
			}
		}
    }
}
