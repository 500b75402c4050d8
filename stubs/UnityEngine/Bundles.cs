// Stand-in for UnityEngine (Unity engine): AssetBundle (a zip archive whose entries are its assets), AssetBundleManifest, AssetBundleRequest, Caching, Hash128.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// An asset bundle stand-in. Its bytes are a zip archive (entries = asset paths and contents); text entries
	/// (.txt .json .csv .bytes ...) load as TextAsset, .png/.jpg as Texture2D, .prefab and others as blank
	/// placeholders of the asked type keeping their names; a .prefab entry holding {"Component": {"member": value}} is a
	/// prefab with those components and their serialized values. Bytes that are not a zip make an empty bundle.
	/// </summary>
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		bool unloaded;

		internal static AssetBundle FromBytes(string name, byte[] bytes)
		{
			var b = new AssetBundle { name = Path.GetFileName((name ?? "").Split('?')[0]) };
			if (bytes != null && bytes.Length > 4 && bytes[0] == 'P' && bytes[1] == 'K')
			{
				try
				{
					using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
						foreach (var e in zip.Entries)
						{
							if (e.FullName.EndsWith("/")) continue;
							using (var s = e.Open()) using (var ms = new MemoryStream()) { s.CopyTo(ms); b.entries[e.FullName] = ms.ToArray(); }
						}
				}
				catch (InvalidDataException) { }
			}
			return b;
		}

		public static AssetBundle LoadFromMemory(byte[] binary) { return FromBytes("memory", binary); }
		/// <summary>
		/// The crc argument is ignored, while Unity checks it and fails the load on a mismatch; the
		/// same holds for LoadFromFile.
		/// </summary>
		public static AssetBundle LoadFromMemory(byte[] binary, uint crc) { return LoadFromMemory(binary); }
		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? FromBytes(path, File.ReadAllBytes(path)) : null; }
		public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path); }
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return AssetBundleCreateRequest.Make(() => LoadFromMemory(binary)); }
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return AssetBundleCreateRequest.Make(() => LoadFromFile(path)); }

		string FindEntry(string assetName)
		{
			if (assetName == null) return null;
			if (entries.ContainsKey(assetName)) return assetName;
			return entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileName(k), assetName, StringComparison.OrdinalIgnoreCase))
				?? entries.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), assetName, StringComparison.OrdinalIgnoreCase));
		}

		public bool Contains(string assetName) { return FindEntry(assetName) != null; }
		public string[] GetAllAssetNames() { return entries.Keys.Select(k => k.ToLowerInvariant()).ToArray(); }
		/// <summary>
		/// Always empty here, while Unity lists the scene paths held by a scene bundle.
		/// </summary>
		public string[] GetAllScenePaths() { return new string[0]; }
		public Object mainAsset { get { var k = entries.Keys.FirstOrDefault(); return k != null ? LoadAsset(k) : null; } }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name, Type type)
		{
			if (unloaded) return null;
			var key = FindEntry(name) ?? name;
			if (loaded.TryGetValue(key, out var o) && o && (type == null || type.IsInstanceOfType(o))) return o;
			o = Make(key, type);
			if (o != null) loaded[key] = o;
			return o;
		}

		Object Make(string key, Type type)
		{
			entries.TryGetValue(key, out var data);
			string ext = Path.GetExtension(key).ToLowerInvariant(), baseName = Path.GetFileNameWithoutExtension(key);
			bool wantsAny = type == null || type == typeof(Object);
			if (type == typeof(AssetBundleManifest) || (wantsAny && key == "AssetBundleManifest"))
				return new AssetBundleManifest(data) { name = "AssetBundleManifest" };
			if (type == typeof(TextAsset) || (wantsAny && data != null && ext != ".prefab" && ext != ".png" && ext != ".jpg"))
				return new TextAsset(baseName, data);
			if ((type == typeof(Texture2D) || type == typeof(Texture) || wantsAny && (ext == ".png" || ext == ".jpg")))
			{
				var t = new Texture2D(4, 4) { name = baseName };
				if (data != null) t.LoadImage(data);
				return t;
			}
			if (ext == ".prefab" && data != null && data.Length > 0 && (wantsAny || type == typeof(GameObject))) return Prefab(baseName, data);
			return AssetFactory.Make(baseName, wantsAny ? typeof(GameObject) : type);
		}

		static GameObject Prefab(string name, byte[] data)
		{
			var go = (GameObject)AssetFactory.Make(name, typeof(GameObject));
			var options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
			using (var doc = System.Text.Json.JsonDocument.Parse(data))
				foreach (var c in doc.RootElement.EnumerateObject())
				{
					var t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.Name)).First(x => x != null);
					var comp = go.GetComponent(t) ?? go.AddComponent(t);
					foreach (var m in c.Value.EnumerateObject())
					{
						var p = t.GetProperty(m.Name);
						if (p != null) p.SetValue(comp, System.Text.Json.JsonSerializer.Deserialize(m.Value.GetRawText(), p.PropertyType, options));
						else { var f = t.GetField(m.Name); f.SetValue(comp, System.Text.Json.JsonSerializer.Deserialize(m.Value.GetRawText(), f.FieldType, options)); }
					}
				}
			return go;
		}

		public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
		public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
		public Object[] LoadAllAssets(Type type) { return entries.Keys.ToArray().Select(k => LoadAsset(k, type)).Where(o => o != null && type.IsInstanceOfType(o)).ToArray(); }
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var r = new AssetBundleRequest();
			r.pending = () => r.asset = LoadAsset(name, type);
			r.Schedule();
			return r;
		}
		public AssetBundleRequest LoadAllAssetsAsync()
		{
			var r = new AssetBundleRequest();
			r.pending = () => { r.allAssets = LoadAllAssets(); r.asset = r.allAssets.FirstOrDefault(); };
			r.Schedule();
			return r;
		}

		/// <summary>Frees the bundle; with true the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			unloaded = true;
			if (unloadAllLoadedObjects) foreach (var o in loaded.Values) DestroyImmediate(o);
			loaded.Clear();
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
		public Object[] allAssets { get; internal set; } = new Object[0];
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
		internal static AssetBundleCreateRequest Make(Func<AssetBundle> load)
		{
			var r = new AssetBundleCreateRequest();
			r.pending = () => r.assetBundle = load();
			r.Schedule();
			return r;
		}
	}

	/// <summary>The bundle list: one line a bundle, "name,hash" (hash as 32 hex digits).</summary>
	public class AssetBundleManifest : Object
	{
		readonly Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
		internal AssetBundleManifest(byte[] data)
		{
			if (data == null) return;
			foreach (var line in System.Text.Encoding.UTF8.GetString(data).Split('\n'))
			{
				var p = line.Trim().Split(',');
				if (p[0].Length > 0) hashes[p[0]] = p.Length > 1 ? Hash128.Parse(p[1]) : new Hash128();
			}
		}
		public string[] GetAllAssetBundles() { return hashes.Keys.ToArray(); }
		public Hash128 GetAssetBundleHash(string assetBundleName) { return hashes.TryGetValue(assetBundleName, out var h) ? h : new Hash128(); }
		/// <summary>
		/// Always empty here, as are direct dependencies, while Unity returns the bundles that the
		/// named bundle depends on.
		/// </summary>
		public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
		public string[] GetDirectDependencies(string assetBundleName) { return new string[0]; }
	}

	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		uint u0, u1, u2, u3;
		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { u0 = u32_0; u1 = u32_1; u2 = u32_2; u3 = u32_3; }
		public bool isValid { get { return (u0 | u1 | u2 | u3) != 0; } }
		public static Hash128 Parse(string hashString)
		{
			var s = (hashString ?? "").Trim().PadRight(32, '0');
			uint P(int i) { return uint.TryParse(s.Substring(i * 8, 8), System.Globalization.NumberStyles.HexNumber, null, out var v) ? v : 0; }
			return new Hash128(P(0), P(1), P(2), P(3));
		}
		public override string ToString() { return string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", u0, u1, u2, u3); }
		public bool Equals(Hash128 o) { return u0 == o.u0 && u1 == o.u1 && u2 == o.u2 && u3 == o.u3; }
		public override bool Equals(object o) { return o is Hash128 h && Equals(h); }
		public override int GetHashCode() { return (int)(u0 ^ u1 ^ u2 ^ u3); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
	}

	/// <summary>The bundle cache: remembers which url/version pairs were downloaded.</summary>
	public static class Caching
	{
		static readonly HashSet<string> cached = new HashSet<string>();
		public static bool ready { get { return true; } }
		public static bool enabled { get; set; } = true;
		public static bool compressionEnabled { get; set; } = true;
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		/// <summary>
		/// Always 0 here, while Unity reports the disk space used by cached bundles.
		/// </summary>
		public static long spaceOccupied { get { return 0; } }
		public static int expirationDelay { get; set; } = 150 * 24 * 3600;
		internal static void MarkCached(string url, string version) { cached.Add(url + "#" + version); }
		public static bool IsVersionCached(string url, int version) { return cached.Contains(url + "#" + version); }
		public static bool IsVersionCached(string url, Hash128 hash) { return cached.Contains(url + "#" + hash); }
		/// <summary>
		/// Here this only forgets the url and version pairs recorded by MarkCached; nothing is
		/// deleted from disk, while Unity removes the cached bundle files.
		/// </summary>
		public static bool CleanCache() { cached.Clear(); return true; }
		public static bool ClearCache() { return CleanCache(); }
	}
}
