/*
 * Defines push notification kinds and derives a settings key for each from its enum name.
 */
using UnityEngine;

/// <summary>
/// プッシュ種類
/// </summary>
internal enum PUSHTYPE
{
    Energy,
    Play,
    Cook,
    Training,
    Facility,
    EventTask,
    EventShop,
    EventTrain,
    EventForce,
    TowerDestroy,
    TutorialOff,
    GachaTicket,
    NOTICE,
};

internal static class PushTypeExt
{
    public static string Name(this PUSHTYPE type)
    {
        return System.Enum.GetName(typeof(PUSHTYPE), type);
    }

    /// <summary>
    /// キー
    /// </summary>
    /// <param name="type">プッシュタイプ</param>
    /// <returns>キー名</returns>
    public static string KeyName(this PUSHTYPE type)
    {
        // For example Cook gives "CONFIG:PUSH:Cook", so renaming a member changes its stored key.
        var name = "CONFIG:PUSH:" + type.Name();
        return name;
    }
}
