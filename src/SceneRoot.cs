/*
 * Registers this scene with the scene manager under its serialized id on wake and, if auto
 * activation is on, deactivates and disables itself. It keeps the background music ids added for
 * the scene, so OnRemoveScene can unregister each of them from the sound manager.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scene/SceneRoot")]
public class SceneRoot : MonoBehaviour
{
    // なにでもIDはローカルに持つ
    public SceneOperation bg;
    public SceneOperation header;
    public SceneOperation footer;
    public SceneOperation navi;


    [SerializeField]
    private SceneId _sceneId;
    [SerializeField]
    private BackGrouundID _backgroundId;
    [SerializeField]
    private BgmId _bgmId;
    
    // 制限
    public enum Restrict
    {
        None,
        Change,    // チェン不可
        Add,    // アド不可
    }

    public Restrict restrict = Restrict.None;
    public bool isAutoLogin = true;
    public bool isDestroyOnRemove = true;
    public bool isAutoActivationManage = true;
    public bool isRemoveOnSceneChange = true;
    public bool isUnloadAssetOnRemove = true;

    public SceneId sceneId { get { return _sceneId; } }
    public BackGrouundID backgroundId {
        get { return _backgroundId; }
    }
    public BgmId bgmId {
        get { return _bgmId; }
    }

    public string bgmName {
        // Gives the enum's integer value as a decimal string, e.g. a value of 12 gives "12".
        get { return ((int)this._bgmId).ToString(); }
    }

    private List<string> bgmIds = new List<string>();

    /// <summary>
    /// 生成のタイミングでSceneManagerにキーを登録する
    /// </summary>
    private void Awake() {
        // Registration comes before the deactivation below, so the manager holds the scene even
        // while it is inactive.
        MonoSingleton<SceneManager>.instance.RegistScene(_sceneId, this);

        if(this.isAutoActivationManage){
            this.gameObject.SetActive(false);
            this.enabled = false;
        }
    }
    public void RegistSceneBgm(AssetBundleLoader loader, string id){
        MonoSingleton<SoundManager>.instance.RegistLoadedBGM(loader, id);
        // Recording the id lets OnRemoveScene unregister it later; duplicate ids are kept, so each
        // copy is unregistered.
        this.AddSceneBgm(id);
    }
    public void AddSceneBgm(string id)
    {
        this.bgmIds.Add(id);
    }

    public void OnRemoveScene()
    {
        foreach(var id in this.bgmIds)
        {
            MonoSingleton<SoundManager>.instance.UnRegistBGM(id);
        }
    }

}
