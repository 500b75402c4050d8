/*
 * Keeps a name-keyed table of loaded AssetBundles and loads them from a remote asset host.
 * LoadManifest fetches two list bundles, a file list and an atlas list, and builds AssetManifest
 * objects from the filelist.txt inside each. CoLoad waits for that manifest and uses its hashes as
 * cache versions. It then downloads the bundles an AssetBundleLoader names, records each one in
 * the table and runs the loader's onLoad delegates. Each entry remembers the scene that was
 * current when it was recorded and an auto-unload flag, and UnloadAssets(List<SceneId>) uses both
 * to release bundles per scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;
using Runtime.SmartPhone.Model;

/// <summary>
/// アセットバンドル管理
/// </summary>
public class AssetBundleManager : MonoSingleton<AssetBundleManager> {
    #region 定数・列挙型
    /// <summary>
    /// Table entry. bundle is null while a download in CoLoad is still pending, and sceneId is the
    /// scene that was current when the entry was last written.
    /// </summary>
    private class AssetInfo {
        public string key;
        public AssetBundle bundle;
        public bool autoUnload;
        public SceneId sceneId;
        public AssetInfo(string _key, AssetBundle _bundle, bool _autoUnload, SceneId _sceneId) {
            key = _key;
            bundle = _bundle;
            autoUnload = _autoUnload;
            sceneId = _sceneId;
        }
    }
    #endregion

    /// <summary>
    /// Keyed by the exact bundle name. A key with a null bundle means its load has started but not
    /// finished.
    /// </summary>
    Dictionary<string, AssetInfo> bundles = new Dictionary<string, AssetInfo>();
    HashSet<string> bundleSet;
    AssetManifest manifest = null;
    /// <summary>
    /// Holds only the atlas-list entries, all marked preload. The same entries are also merged into
    /// manifest.
    /// </summary>
    AssetManifest atlasManifest = null;
    public bool isInitAtlas = false;


    bool isCancel = false;
	bool isAlert = false;


    #region 初期化
    public override void OnInitialize() {
    }
    /// <summary>
    /// Returns the manifest state to uninitialized so the next Load fetches a new manifest. It then
    /// releases every bundle without destroying objects already loaded from them, and returns the
    /// operation that frees unused assets.
    /// </summary>
    public AsyncOperation Reset() {
        manifest = null;
        atlasManifest = null;
        isInitAtlas = false;
        isCancel = false;
        isAlert = false;
        errorCount = 0;
        bundleSet = null;
        return UnloadAllAssets();
    }
    #endregion

    #region プロパティ
    public bool isInitialize {
        get { return manifest != null; }
    }
    public string fileListVersion {
        get { return manifest == null ? string.Empty : manifest.fileListVersion; }
    }
    #endregion

    /// <summary>
    /// Counts failed downloads during a Load. Load zeroes it before starting.
    /// </summary>
    int errorCount = 0;

    public bool enableCatchLoadError = true;

    /// <summary>
    /// Failures are reported only while enableCatchLoadError is on. Assigning false clears the
    /// count, and assigning true has no effect.
    /// </summary>
    public bool isLoadError {
        get { return enableCatchLoadError && 0 < errorCount; }
        set { if ( !value )errorCount = 0; }
    }


    #region マニフェスト読込
    public Coroutine LoadManifest() {
        return StartCoroutine(CoLoadManifest());
    }
    IEnumerator CoLoadManifest() {
        while(!Caching.ready) yield return null;

        // Using the current time as ver makes the list request URLs differ on every call.
        long ver = DateTime.Now.ToBinary();
        string platform = ApplicationManager.platform;
        string language = ApplicationManager.language;

        // アセット名一覧読込
        AssetManifest man = null;
        {
            string name = "filelist";
			string url;
			// With an asset root URL the list sits directly under it. Otherwise the path is built
			// from the image domain, platform and language, e.g. platform p and language l give
			// <domain>static/unity/p_l/filelist?ver=<time>.
			if( !string.IsNullOrEmpty( MonoSingleton<ProtocolManager>.instance.assetRootUrl ) )
			{
				url = string.Format( "{0}{1}?ver={2}"
					, MonoSingleton<ProtocolManager>.instance.assetRootUrl
					, name
					, ver
				);
			}
			else
			{
				url = string.Format("{0}static/unity/{1}_{2}/{3}?ver={4}"
	                , MonoSingleton<ProtocolManager>.instance.GetImageDomain()
					, platform
					, language
	                , name
					, ver
				);
			}

            using (WWWEx www = WWWEx.LoadFromCacheOrDownload(url, name, (int)ver)) {
                while (!www.isDone && www.error == null) yield return 0;

                if (www.error == null && www.assetBundle != null) {
                    AssetBundle bundle = www.assetBundle;
                    var assetBundleNames = bundle.LoadAsset ("filelist.txt") as TextAsset;
                    // Unload(false) frees the bundle itself but keeps the TextAsset just read from
                    // it.
                    bundle.Unload(false);
                    man = new AssetManifest (assetBundleNames.text, false);
                }
                else {
                    // If the download fails the manifest is empty, so IsExist is false for every
                    // name and Load falls back to zero hashes.
                    man = new AssetManifest(string.Empty, false);
                }
            }
        }

        {
            string name = "atlaslist";
			string url;
			if( !string.IsNullOrEmpty( MonoSingleton<ProtocolManager>.instance.assetRootUrl ) )
			{
				url = string.Format( "{0}atlas/{1}/{2}?ver={3}"
					, MonoSingleton<ProtocolManager>.instance.assetRootUrl
					, MonoSingleton<SystemSetting>.instance.version
					, name
					, ver
				);
			}
			else
			{
				url = string.Format("{0}static/unity/{1}_{2}/atlas/{3}/{4}?ver={5}"
					, MonoSingleton<ProtocolManager>.instance.GetImageDomain()
					, platform
					, language
					, MonoSingleton<SystemSetting>.instance.version
					, name
					, ver
				);
			}
            using (WWWEx www = WWWEx.LoadFromCacheOrDownload(url, name, (int)ver)) {
                while(!www.isDone && www.error == null) yield return 0;

                if (www.error == null && www.assetBundle != null) {
                    AssetBundle bundle = www.assetBundle;
                    var assetBundleNames = bundle.LoadAsset("filelist.txt") as TextAsset;
                    bundle.Unload(false);
                    // Atlas entries go into both manifests. atlasManifest marks them preload for
                    // LoadAtlas, and man receives them so CoLoad can find their hashes.
                    atlasManifest = new AssetManifest(assetBundleNames.text, forcePreload: true);
                    man.Add(assetBundleNames.text);
                }
                else {
                    atlasManifest = new AssetManifest(string.Empty, false);
                }
            }
        }
        // Assigned last, so isInitialize and the wait in CoLoad only see the manifest after both
        // lists are processed.
        manifest = man;
    }
    /// <summary>
    /// Returns null until LoadAtlas has finished. Bundle key and prefab name use the lowercased
    /// name, e.g. version v and name Common look up bundle atlas/v/_common and asset
    /// _common.prefab. Also null if either is missing or the prefab lacks a UIAtlas.
    /// </summary>
    public UIAtlas GetAtlas(string name) {
        if (!isInitAtlas) return null;

        UIAtlas atlas = null;
        AssetBundle bundle = GetAssetBundle(string.Format("atlas/{0}/_{1}", MonoSingleton<SystemSetting>.instance.version, name.ToLower()));
		if (bundle != null) {
			GameObject asset = bundle.LoadAsset(string.Format("_{0}.prefab", name.ToLower())) as GameObject;
			if (asset != null) {
                atlas = asset.GetComponent<UIAtlas>();
            }
		}

        return atlas;
    }
    public IEnumerator LoadAtlas(AssetBundleLoader loader) {
        // Runs once. Later calls, or calls made before the manifest has loaded, return
        // immediately.
        if (isInitAtlas || atlasManifest == null) yield break;

        loader.Add(atlasManifest.GetAllAssetBundles());
        yield return loader.Load(false);
        isInitAtlas = true;
    }
    public List<string> GetAtlasNames() {
        return atlasManifest == null ? new List<string>() : atlasManifest.GetAllAssetBundles();
    }
    public bool IsExist(string name) {
        if (manifest == null) return false;
        // The lowercase name set is built on first use. Reset clears it so that it is rebuilt
        // from the next manifest.
        if (bundleSet == null) {
            bundleSet = new HashSet<string>();
            foreach (string fname in manifest.GetAllAssetBundles()) {
                bundleSet.Add(fname.ToLower());
            }
        }
        // Matching here ignores case, unlike GetAssetBundle and IsLoadedAssetBundle, which compare
        // names exactly.
        return bundleSet.Contains(name.ToLower());
    }
    public List<string> GetPreloadAssetBundles() {
        if (manifest == null) return new List<string>();
        return manifest.GetPreloadAssetBundles();
    }
    public void setAutoUnload(List<string> names, bool isAutoUnload) {
        foreach (var name in names) {
            setAutoUnload(name, isAutoUnload);
        }
    }
    /// <summary>
    /// Names not yet in the table are ignored, so the flag only sticks once the entry exists.
    /// </summary>
    public void setAutoUnload(string name, bool isAutoUnload) {
        AssetInfo info = null;
        if (bundles.TryGetValue(name, out info)) {
            info.autoUnload = isAutoUnload;
        }
    }

    void AddAssetBundle(AssetBundleLoader loader, string name, AssetBundle bundle, bool isAutoUnload = true) {
		{
			// Overwrites any earlier entry and stamps it with the scene current at this call. A
			// bundle recorded when its download completes therefore belongs to the scene active at
			// completion.
			bundles[name] = new AssetInfo(name, bundle, isAutoUnload, MonoSingleton<SceneManager>.instance.CurrentSceneId);
		}
    }
    public AssetBundle GetAssetBundle(string name) {
        AssetInfo info = null;
        if (bundles.TryGetValue(name, out info)) {
            return info.bundle;
        }
        return null;
    }

    public bool IsLoadedAssetBundle(string name)
    {
        return bundles.ContainsKey(name);
    }

    public void UnloadAssets(string name) {
        AssetInfo info = null;
        if (bundles.TryGetValue(name, out info)) {
            if (info.bundle != null) {
				{
					// Unload(true) also destroys objects already loaded from this bundle, unlike
					// the scene unload and the default bulk unload.
					info.bundle.Unload(true);
				}
            }
            bundles.Remove(name);
        }
    }
    public void UnloadAssets(List<string> names) {
        foreach (string name in names) {
            UnloadAssets(name);
        }
    }
    public AsyncOperation UnloadAssets(List<SceneId> sceneIds) {
        // Matches are collected first because removing from bundles while enumerating its Values
        // would throw.
        List<AssetInfo> list = new List<AssetInfo>();
        foreach (AssetInfo v in bundles.Values) {
            if (v.autoUnload && sceneIds.Contains(v.sceneId)) {
                list.Add(v);
            }
        }
        foreach (AssetInfo r in list) {
            if (r.bundle != null) {
                r.bundle.Unload(false);
            }
            bundles.Remove(r.key);
        }
		return Resources.UnloadUnusedAssets();
    }
    public AsyncOperation UnloadAllAssets(bool unloadAllLoadedObjects = false) {
        foreach (AssetInfo v in bundles.Values) {
            if (v.bundle != null) {
                v.bundle.Unload(unloadAllLoadedObjects);
            }
        }
        bundles.Clear();
		return Resources.UnloadUnusedAssets();
    }

    public bool IsVersionCached(string name) {
        // Names missing from the manifest are checked against an empty hash.
        return manifest != null && WWWEx.IsVersionCached(name, manifest.GetAssetBundleHash(name));
    }
    public long GetAssetBundleLength(string name) {
        if (manifest == null) return 0;
        return manifest.GetAssetBundleLength(name);
    }
    public long GetAssetBundleLength(List<string> names) {
        if (manifest == null) return 0;
        return manifest.GetAssetBundleLength(names);
    }
    public long GetAsset()
    {
        if (manifest!=null)
        {
            manifest.GetAssetBundleLength(string.Empty);
        }
        return 0;
    }

    public void CleanCache() {
        WWWEx.CleanCache();
    }
    #endregion

    #region 読込
    public Coroutine Load(AssetBundleLoader loader, bool isAutoUnload = true) {
        errorCount = 0;

        return StartCoroutine(CoLoad(loader, isAutoUnload));
    }
    IEnumerator CoLoad(AssetBundleLoader loader, bool isAutoUnload) {
        // 準備待機
        while(!Caching.ready) yield return null;
        if (manifest == null) {
            // Starts a manifest fetch when none is loaded, then polls until one is assigned.
            LoadManifest();
        }
        while (manifest == null) yield return null;

        string platform = ApplicationManager.platform;
        string language = ApplicationManager.language;

        List<IObservable<AssetBundle[]>> concat = new List<IObservable<AssetBundle[]>>();

        // リクエストをまとめて読み込み
        List<IObservable<AssetBundle>> allwww = new List<IObservable<AssetBundle>>();
        List<string> assetNames = new List<string> ();
        foreach (string name in loader.assetNames)
        {
            //ロード済みなら読込しない
            if (IsLoadedAssetBundle(name))
            {
                continue;
            }

            // Requests are grouped into batches of 50. Each batch waits for all its downloads, and
            // Concat runs the batches one after another, e.g. 120 names give batches of 50, 50 and
            // 20.
            if (allwww.Count == 50) {
                concat.Add(Observable.WhenAll(allwww));
                allwww = new List<IObservable<AssetBundle>>();
            }
            assetNames.Add (name);
            // A placeholder with a null bundle is stored now so that other requests for this name
            // are skipped while it downloads.
            AddAssetBundle(loader, name, null, isAutoUnload);

            string version = manifest.GetAssetBundleHash(name);
			if(string.IsNullOrEmpty( version ) )
			{
				// Names without a manifest hash use 32 zeros, so Hash128.Parse still gets a
				// full-length hex string.
				version = new string('0', 32);
			}
			string url;
			if( !string.IsNullOrEmpty( MonoSingleton<ProtocolManager>.instance.assetRootUrl ) )
			{
				url = string.Format( "{0}{1}?ver={2}"
					, MonoSingleton<ProtocolManager>.instance.assetRootUrl
					, name
					, version
				);
			}
			else
			{
				url = string.Format("{0}static/unity/{1}_{2}/{3}?ver={4}"
				                    , MonoSingleton<ProtocolManager>.instance.GetImageDomain()
				                    , platform
				                    , language
				                    , name
				                    , version
				);
			}
            var ss = new ScheduledNotifier<ObservableWWWEx.Progress>();
            // The loader's progress callback runs once per bundle, when its progress first reaches
            // 1.
            ss.First(x=>x.progress == 1f).Subscribe(x => loader.OnProgress(name, x.progress));
            IObservable<AssetBundle> www = null;

            // キャッシュならキャッシュから、そうでない場合WWWクラスを使い読み込み
            www = ObservableWWWEx.LoadFromCacheOrDownload(url, name, Hash128.Parse(version), ss);

            // A download error is counted and swallowed rather than failing the whole batch.
            allwww.Add(www.CatchIgnore((WWWExErrorException ex) =>
            {
                errorCount++;
            }));
        }
        concat.Add(Observable.WhenAll(allwww));

        bool isComplete = false;
        int i = 0;
        // Results are matched to names by a running index across all batches, so this relies on
        // each batch returning its bundles in request order. A null result removes the
        // placeholder, which lets the name be requested again.
        var disp = Observable.Concat(concat).Subscribe((AssetBundle[] xs) =>
        {
            foreach (AssetBundle b in xs)
            {
                string bname = assetNames[i++];
                if (b == null) { bundles.Remove(bname); continue; }
                AddAssetBundle(loader, bname, b, isAutoUnload);
            }
        }, () =>
        {
            isComplete = true;
        });

        // すべて完了まで待機
        while (!isComplete) yield return 0;

        // onLoad runs after every batch completes, even if some downloads failed.
        Execute(loader.onLoad);
    }
    /// <summary>
    /// Runs each delegate while tolerating changes the delegates make to the list. If the list
    /// shrinks past the current position, the loop stops. If another delegate now occupies the
    /// slot, the current one removed itself and the index stays put; otherwise oneShot delegates
    /// are removed and the rest are stepped over. E.g. with [a, b] where a removes itself, b moves
    /// to slot 0 and runs next.
    /// </summary>
    void Execute(List<EventDelegate> list) {
        if (list == null) return;

        for (int i = 0; i < list.Count;) {
            EventDelegate del = list[i];
            if (del != null) {
                del.Execute();
                if (list.Count <= i) break;
                if (list[i] != del) continue;
                if (del.oneShot) list.RemoveAt(i);
                else ++i;
            }
            else ++i;
        }
    }
    #endregion
}
