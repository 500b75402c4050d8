/*
 * Singleton bridge to a static Java Bluetooth class: each public method calls the matching static
 * Java method, and OnCharacteristicRead raises onReciveUid. isDisable starts as true, and no code
 * here clears it. While it is true, every method returns at once, and Init reports true.
 */
using UnityEngine;

public class BluetoothPlugin : MonoSingleton<BluetoothPlugin>
{
    private bool isDisable = true;

    public delegate void OnReciveUid(string uid);

    public OnReciveUid onReciveUid = null;

    AndroidJavaClass javaCalss = null;

    public override void OnInitialize()
    {
        if (isDisable) return;

        // javaCalss is created only here, so every other forwarding call needs OnInitialize to
        // have run with isDisable false.
        javaCalss = new AndroidJavaClass("com.velnorix.bluetoothplugin.BluetoothPlugin");
        // Stores this object's name in the Java class's gameObject field.
        javaCalss.SetStatic<string>("gameObject", name);
    }

    public void SetUid(string uid)
    {
        if (isDisable) return;

        javaCalss.SetStatic<string>("uid", uid);
        // Reads the value back after setting it and logs it.
        Debug.LogError(javaCalss.GetStatic<string>("uid"));
    }

    public bool Init()
    {
        if (isDisable) return true;

        return javaCalss.CallStatic<bool>("Init");
    }

    public void StartAdvertising()
    {
        if (isDisable) return;

        javaCalss.CallStatic("StartAdvertising");
    }

    public void StopAdvertising()
    {
        if (isDisable) return;

        javaCalss.CallStatic("StopAdvertising");
    }

    public void StartScan()
    {
        if (isDisable) return;

        javaCalss.CallStatic("StartScan");
    }

    public void StopScan()
    {
        if (isDisable) return;

        javaCalss.CallStatic("StopScan");
    }

    public void StartSearch()
    {
        if (isDisable) return;

        javaCalss.CallStatic("Search");
    }

    public void StopSearch()
    {
        if (isDisable) return;

        javaCalss.CallStatic("StopSearch");
    }

    public void OnCharacteristicRead(string uid)
    {
        if (isDisable) return;

        Debug.Log("OnCharacteristicRead:" + uid);

        if (onReciveUid != null)
            onReciveUid(uid);
    }
}
