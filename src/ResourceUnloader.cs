using UnityEngine;

// A simple class to unload a resource when its container is destroyed
public class ResourceUnloader : MonoBehaviour
{
	public Object[] resources;
		
	/// <summary>
	/// Unloads every listed asset when this object is destroyed; a null array is skipped.
	/// </summary>
	void OnDestroy()
	{
		if (resources != null)
		{
			for (int i = 0; i < resources.Length; i++)
			{
				Resources.UnloadAsset(resources[i]);
			}
		}
	}
}
