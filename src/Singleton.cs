using UnityEngine;

/// <summary>
/// Base of the scene's single-instance scripts. Subclasses declare their own Awake, so the instance
/// is not registered there: it is looked up on first use (InstanceController, then the scene) and
/// cached until it is destroyed. Nothing is created when the object is missing: both properties
/// then return null ("The HUD may not exist yet"). instance and Instance are the same lookup.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T cachedInstance;

	public static T Instance
	{
		get
		{
			if (cachedInstance == null)
				cachedInstance = InstanceController.GetInstance(typeof(T)) as T;
			return cachedInstance;
		}
	}

	public static T instance
	{
		get { return Instance; }
	}
}
