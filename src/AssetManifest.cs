/*
 * Parses asset list text into a table holding each bundle's hash, CRC, byte length and preload
 * flag, and answers lookups by bundle name. Lines take the form name,hash,crc,length,preload or
 * name,hash, and a Version:value line sets fileListVersion. Add can be called repeatedly to merge
 * several lists, and a later entry replaces an earlier one with the same name. Unknown names give
 * an empty hash, zero CRC, zero length and no preload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AssetManifest {
    class ASSETINFO {
        public string hash = string.Empty;
        public uint crc = 0;
        public long length = 0;
        public bool preload = false;

        /// <summary>
        /// CRC and length stay 0 when missing or unparsable. preload is true only for the exact
        /// text 1.
        /// </summary>
        public ASSETINFO(string _hash, string _crc = null, string _len = null, string _preload = null) {
            hash = _hash;
            if (_crc != null) {
                try {
                    crc = uint.Parse(_crc);
                }
                catch (Exception) { }
            }
            if (_len != null) {
                try {
                    length = long.Parse(_len);
                }
                catch (Exception) { }
            }
            if (_preload != null) {
                preload = (_preload == "1");
            }
        }
    }
    Dictionary<string, ASSETINFO> assets = new Dictionary<string, ASSETINFO>();

    string version = string.Empty;
    public string fileListVersion {
        get { return version; }
    }

    public AssetManifest(AssetBundle bundle) {
        Add(bundle);
    }
    /// <summary>
    /// forcePreload marks every entry read from the text as preload.
    /// </summary>
    public AssetManifest(string text, bool forcePreload = false) {
        Add(text, forcePreload);
    }

    /// <summary>
    /// Reads Unity's AssetBundleManifest and then unloads the bundle, keeping only the hashes. CRC,
    /// length and preload stay at their defaults.
    /// </summary>
    public void Add(AssetBundle bundle) {
        var man = bundle.LoadAsset("AssetBundleManifest") as AssetBundleManifest;
        bundle.Unload(false);

        foreach (var name in man.GetAllAssetBundles()) {
            assets[name] = new ASSETINFO(man.GetAssetBundleHash(name).ToString());
        }
    }
    public void Add(string text, bool forcePreload = false) {
        char[] pc = new[] { '\n' };
        char[] pc2 = new[] { ',' };
        char[] pc3 = new[] { ':' };
        // Windows line endings are normalized so no carriage return is left at the end of the last
        // field.
        foreach (string line in text.Replace("\r\n", "\n").Split(pc, StringSplitOptions.None)) {
            if (!string.IsNullOrEmpty(line)) // 空行読み飛ばし
            {
                string[] items = line.Split(pc2, StringSplitOptions.None);
                // Five or more fields give a full record and any extra fields are ignored. Two to
                // four fields keep only the hash, e.g. a,h,1 stores hash h with CRC 0.
                if (items.Length > 4) {
                    ASSETINFO asset = new ASSETINFO(items[1], items[2], items[3], items[4]);
                    if (forcePreload) asset.preload = true;
                    assets[items[0]] = asset;
                }
                else if (items.Length > 1) {
                    ASSETINFO asset = new ASSETINFO(items[1]);
                    if (forcePreload) asset.preload = true;
                    assets[items[0]] = asset;
                }
                else {
                    // A single field is read as key:value, and only Version is kept, e.g.
                    // Version:12 sets fileListVersion to 12. Other single-field lines are ignored.
                    string[] item = items[0].Split(pc3, StringSplitOptions.None);
                    if (1 < item.Length) {
                        if (item[0] == "Version") {
                            version = item[1];
                        }
                    }
                }
            }
        }
    }

    public List<string> GetAllAssetBundles() {
        return assets.Keys.ToList();
    }
    public string GetAssetBundleHash(string name) {
        ASSETINFO asset = null;
        if (assets.TryGetValue(name, out asset)) {
            return asset.hash;
        }
        return string.Empty;
    }
    public uint GetAssetBundleCRC(string name) {
        ASSETINFO asset = null;
        if (assets.TryGetValue(name, out asset)) {
            return asset.crc;
        }
        return 0;
    }

    public bool IsPreloadAssetBundle(string name) {
        ASSETINFO asset = null;
        if (assets.TryGetValue(name, out asset)) {
            return asset.preload;
        }
        return false;
    }
    public List<string> GetPreloadAssetBundles() {
        List<string> names = new List<string>();
        foreach (var v in assets) {
            if (v.Value.preload) names.Add(v.Key);
        }
        return names;
    }

    public long GetAssetBundleLength(string name) {
        ASSETINFO asset = null;
        if (assets.TryGetValue(name, out asset)) {
            return asset.length;
        }
        return 0;
    }
    /// <summary>
    /// Names not in the manifest add 0, so the total counts only known bundles.
    /// </summary>
    public long GetAssetBundleLength(List<string> names) {
        long l = 0;
        foreach (var name in names) {
            l += GetAssetBundleLength(name);
        }
        return l;
    }
    /// <summary>
    /// Sums every entry's length. Entries that came from a bundle manifest add 0.
    /// </summary>
    public long GetAllAssetBundleLength() {
        long l = 0;
        foreach (var v in assets.Values) {
            l += v.length;
        }
        return l;
    }
}
