using UnityEngine;

/// <summary>
/// Base of the scene's one-of-a-kind managers. Instance is the scene's object of type T, cached in
/// Awake and otherwise looked up; it is null when the scene holds none.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	/// <summary>
	/// A destroyed instance compares equal to null, so a replacement is looked up. With none to be
	/// found the destroyed one is kept and returned: it still tests as null, but OnDestroy handlers
	/// running during teardown can call it without throwing.
	/// </summary>
	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				T found = Object.FindObjectOfType<T>();
				if (found != null)
				{
					_instance = found;
				}
			}
			return _instance;
		}
	}

	public virtual void Awake()
	{
		_instance = this as T;
	}
}
