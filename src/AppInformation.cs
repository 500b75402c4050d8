/*
 * Holds the app version and bundle version as a ScriptableObject asset.
 */
using UnityEngine;

/// <summary>
/// DefaultData.xmlをScriptableObjectにして使う
/// </summary>
[System.Serializable]
public class AppInformation : ScriptableObject
{
    public string version;
    public string bundleVersion;
}
