using UnityEngine;

/// <summary>
/// Keeps the first instance in Instance; a later one removes itself in Awake. Subclasses set
/// themselves up in Init.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance { get; private set; }

	void Awake()
	{
		// A destroyed instance, such as one from the scene before a reload, compares equal to null.
		if (Instance != null) {
			Destroy(this);
			return;
		}
		Instance = this as T;
		Init();
	}

	protected virtual void Init()
	{
	}
}
