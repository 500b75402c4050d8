/*
 * Defines the equipment master record: identity, rarity, level, level cap, four stats, text
 * fields, icon, skill and type, all filled by Init from a row dictionary. Each key is read
 * independently. Numbers are parsed from the value's string form and text is taken as is, so
 * absent keys leave defaults. A non-numeric number makes Parse throw after the earlier fields are
 * set.
 */
using System;
using System.Collections.Generic;

namespace MasterData
{
    public class Equipment : Base
    {
		/// <summary>
		/// Members take the implicit values 0 to 3 in order, NONE through PERCENT, and nothing in
		/// Init assigns one.
		/// </summary>
		public enum CORRECTION_TYPE
		{
			NONE,
			PLUS,
			FIX,
			PERCENT
		}

		/// <summary>
		/// Uses the same codes and labels as Character.RarityString but is a separate copy, so an
		/// edit to one does not change the other.
		/// </summary>
		public static readonly Dictionary<int, String> RarityString = new Dictionary<int, string>()
        {
                {10, "N"},
                {20, "HN"},
                {30, "R"},
                {40, "SR"},
                {50, "UR"},
                {60, "GOD"},
                {90, "MR"}
        };

		public Int64 id{ get; protected set; }
		public String byword{ get; protected set; }
		public String name{ get; protected set; }
		public Int32 rare{ get; protected set; }
		public Int32 level{ get; protected set; }
		public Int32 maxlv { get; protected set; }
		public Int32 hp { get; protected set; }
		public Int32 atk { get; protected set; }
		public Int32 def { get; protected set; }
		public Int32 agi { get; protected set; }
		public String iltr { get; protected set; }
		public String words { get; protected set; }
		public String info { get; protected set; }
		public Int32 icon { get; protected set; }
		public Int32 skill { get; protected set; }
		public Int32 type { get; protected set; }

		public override void Init( IDictionary<string, object> data )
        {
            if (data == null)
            {
                return;
            }

            object value;
			
			if( data.TryGetValue( "id", out value ) ) {
				this.id = Int64.Parse( value.ToString() ) ;
			}

			// Key bywd fills byword, and below, mlv fills maxlv and wds fills words. The other
			// keys match their property names.
			if( data.TryGetValue( "bywd", out value ) ) {
				this.byword = value.ToString() ;
			}

			if( data.TryGetValue( "name", out value ) ) {
				this.name = value.ToString();
			}
			
			if( data.TryGetValue( "rare", out value ) ) {
				this.rare = Int32.Parse( value.ToString() ) ;
			}

			if( data.TryGetValue( "level", out value ) ) {
				this.level = Int32.Parse( value.ToString() ) ;
			}

			if( data.TryGetValue( "mlv", out value ) ) {
				this.maxlv = Int32.Parse( value.ToString() ) ;
			}

			if( data.TryGetValue( "hp", out value ) ) {
				this.hp = Int32.Parse( value.ToString() ) ;
			}

			if( data.TryGetValue( "atk", out value ) ) {
				this.atk = Int32.Parse( value.ToString() ) ;
			}

			if( data.TryGetValue( "def", out value ) ) {
				this.def = Int32.Parse( value.ToString() ) ;
			}

			if( data.TryGetValue( "agi", out value ) ) {
				this.agi = Int32.Parse( value.ToString() ) ;
			}

			if( data.TryGetValue( "iltr", out value ) ) {
				this.iltr = value.ToString();
			}

			if( data.TryGetValue( "wds", out value ) ) {
				this.words = value.ToString();
			}
			
			if( data.TryGetValue( "info", out value ) ) {
				this.info = value.ToString();
			}
			
			if( data.TryGetValue( "icon", out value ) ) {
				this.icon = Int32.Parse( value.ToString() ) ;
			}
			
			if( data.TryGetValue( "skill", out value ) ) {
				this.skill = Int32.Parse( value.ToString() ) ;
			}
			
			// type stays a plain Int32 here, not an enum as in Character.
			if( data.TryGetValue( "type", out value ) ) {
				this.type = Int32.Parse( value.ToString() ) ;
			}
        }
	}
}
