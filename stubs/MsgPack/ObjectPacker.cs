// Stand-in for MsgPack (the game's MessagePack library): ObjectPacker, encoding handed on to the MessagePack package.
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MessagePack;
using MessagePack.Resolvers;

namespace MsgPack
{
	/// <summary>
	/// Packs object trees (dictionaries, lists, arrays, strings, numbers) and unpacks them the way the
	/// game's callers read them: maps as Dictionary&lt;string, object&gt;, arrays as object[], integers as
	/// int when they fit (else long / ulong), floats as float / double, raw strings as string, bin as byte[].
	/// </summary>
	public class ObjectPacker
	{
		public byte[] Pack(object o)
		{
			var buffer = new ArrayBufferWriter<byte>();
			var writer = new MessagePackWriter(buffer);
			Write(ref writer, o);
			writer.Flush();
			return buffer.WrittenSpan.ToArray();
		}

		public object Unpack(Type type, byte[] buf)
		{
			var reader = new MessagePackReader(new ReadOnlyMemory<byte>(buf));
			object o = Read(ref reader);
			if (o == null || type.IsInstanceOfType(o))
			{
				return o;
			}
			// Other target types: let the package map the bytes onto the type's members.
			return MessagePackSerializer.Deserialize(type, buf, ContractlessStandardResolver.Options);
		}

		static void Write(ref MessagePackWriter w, object o)
		{
			switch (o)
			{
				case null: w.WriteNil(); return;
				case string s: w.Write(s); return;
				case bool b: w.Write(b); return;
				case Enum e: w.Write(Convert.ToInt64(e)); return;
				case int i: w.Write(i); return;
				case long l: w.Write(l); return;
				case uint ui: w.Write(ui); return;
				case ulong ul: w.Write(ul); return;
				case short sh: w.Write(sh); return;
				case ushort us: w.Write(us); return;
				case byte by: w.Write(by); return;
				case sbyte sb: w.Write(sb); return;
				case char c: w.Write(c); return;
				case float f: w.Write(f); return;
				case double d: w.Write(d); return;
				case decimal m: w.Write((double)m); return;
				case DateTime dt: w.Write(dt); return;
				case byte[] bytes: w.Write(bytes); return;
				case IDictionary dict:
					w.WriteMapHeader(dict.Count);
					foreach (DictionaryEntry en in dict)
					{
						Write(ref w, en.Key);
						Write(ref w, en.Value);
					}
					return;
				case IEnumerable list:
					var items = new List<object>();
					foreach (object item in list)
					{
						items.Add(item);
					}
					w.WriteArrayHeader(items.Count);
					foreach (object item in items)
					{
						Write(ref w, item);
					}
					return;
			}
			// Plain objects: their public fields and properties as a map.
			var map = new Dictionary<string, object>();
			foreach (var f in o.GetType().GetFields())
			{
				if (!f.IsStatic) map[f.Name] = f.GetValue(o);
			}
			foreach (var p in o.GetType().GetProperties())
			{
				if (p.CanRead && p.GetIndexParameters().Length == 0) map[p.Name] = p.GetValue(o);
			}
			Write(ref w, map);
		}

		static object Read(ref MessagePackReader r)
		{
			switch (r.NextMessagePackType)
			{
				case MessagePackType.Nil:
					r.ReadNil();
					return null;
				case MessagePackType.Boolean:
					return r.ReadBoolean();
				case MessagePackType.Integer:
					if (r.NextCode == MessagePackCode.UInt64)
					{
						ulong u = r.ReadUInt64();
						return u <= long.MaxValue ? (object)Small((long)u) : u;
					}
					return Small(r.ReadInt64());
				case MessagePackType.Float:
					if (r.NextCode == MessagePackCode.Float32) return r.ReadSingle();
					return r.ReadDouble();
				case MessagePackType.String:
					return r.ReadString();
				case MessagePackType.Binary:
					return r.ReadBytes()?.ToArray();
				case MessagePackType.Array:
					int n = r.ReadArrayHeader();
					var arr = new object[n];
					for (int i = 0; i < n; i++)
					{
						arr[i] = Read(ref r);
					}
					return arr;
				case MessagePackType.Map:
					int count = r.ReadMapHeader();
					var dict = new Dictionary<string, object>(count);
					for (int i = 0; i < count; i++)
					{
						object key = Read(ref r);
						dict[key == null ? string.Empty : KeyText(key)] = Read(ref r);
					}
					return dict;
				case MessagePackType.Extension:
					var ext = r.ReadExtensionFormatHeader();
					if (ext.TypeCode == ReservedMessagePackExtensionTypeCode.DateTime)
					{
						return r.ReadDateTime(ext);
					}
					r.ReadRaw(ext.Length);
					return null;
			}
			r.Skip();
			return null;
		}

		static object Small(long v)
		{
			return (v >= int.MinValue && v <= int.MaxValue) ? (object)(int)v : v;
		}

		static string KeyText(object key)
		{
			return key is byte[] b ? Encoding.UTF8.GetString(b) : Convert.ToString(key, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
