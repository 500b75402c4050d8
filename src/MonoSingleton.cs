using UnityEngine;

/// <summary>
/// A MonoBehaviour of which the program holds one: made on first use of instance, on a GameObject
/// named after T that survives scene loads. Once that object is destroyed (EngineHost.ResetAll), the
/// old instance compares == null and the next use makes a new one.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Object.FindObjectOfType<T>();
				if (_instance == null)
				{
					// Built inactive, so the host can fill the serialized fields (in Unity the singletons
					// are prefabs) before Awake runs.
					var go = new GameObject(typeof(T).Name);
					go.SetActive(false);
					_instance = go.AddComponent<T>();
					if (EngineHost.prefabFiller != null) EngineHost.prefabFiller(_instance);
					Object.DontDestroyOnLoad(go);
					go.SetActive(true);
				}
				else
				{
					Object.DontDestroyOnLoad(_instance.gameObject);
				}
				// Set before OnInitialize, so the initializer may use instance itself.
				_instance.OnInitialize();
			}
			return _instance;
		}
	}

	/// <summary>Called once when the instance is made.</summary>
	public virtual void OnInitialize()
	{
	}
}
