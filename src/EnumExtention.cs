/*
 * Lets enum fields carry several text labels ordered by id, and reads one back by index. ToText
 * finds the field named for the value, sorts its TextAttribute entries by id, and returns the
 * entry at the index. It returns the first entry when the index is past the end, and an empty
 * string when there is none or anything throws.
 */
using UnityEngine;
using System;
using System.Reflection;


/// <summary>
/// AllowMultiple lets one field carry several labels, told apart by id.
/// </summary>
[AttributeUsage( AttributeTargets.Field, AllowMultiple=true )]
public class TextAttribute : Attribute, IComparable
{
	//フィールド変数を定義する。
	protected string _text;
	protected int _id;

	//コンストラクタを定義する。
	public TextAttribute( string text, int id=0 )
	{
		_text = text;
		_id = id;
	}

	//フィールド変数の値を返すプロパティを定義する。
	public virtual string text
	{
		get{ return _text; }
	}
	public int id
	{
		get{ return _id; }
	}

	public int CompareTo( System.Object obj )
	{
		// Orders by id difference; obj must be a TextAttribute, or the cast throws.
		return _id - ((TextAttribute)obj).id;
	}
}



public static class EnumExtention
{
	// 主にID用
	public static string ToText( this Enum value, int index=0 )
	{
		// Enum.GetName returns null for a value with no named member, such as a number cast to the
		// enum, and that path ends with an empty string.
		try {
			//Enumの型を求める。
			Type type = value.GetType ();

			//値を文字列に変換する。
			string name = Enum.GetName( type, value );

			// 変換可のEnumだったら
			if( !String.IsNullOrEmpty( name ) ){

				//メンバ情報を取得する。
				FieldInfo field = type.GetField( name );

				if (field != null) {
					//カスタム属性を取得する。
					TextAttribute[] attrs = (TextAttribute[])field.GetCustomAttributes( typeof(TextAttribute), false );

					if (attrs != null) {
						// index順にソートする。
						if (attrs.Length > 1) {
							Array.Sort (attrs);
						}
						// とれちゃった!
						if (attrs.Length > index) {
							// Example: labels with ids 2 and 0 sort to [0,2]; index 1 returns the
							// id-2 label, and index 5 falls back to the id-0 label.
							return attrs [index].text;
						} else if (attrs.Length > 0) {// なければ０番目
							return attrs [0].text;
						}
					}
				}
			}
		} catch( Exception ) {
		}

		// A negative index throws inside the try and ends here with an empty string, as does any
		// other exception.
		return string.Empty;
	}
}
