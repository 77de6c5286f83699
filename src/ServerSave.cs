using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Applies a save kept by the server to the models.
/// </summary>
public static class ServerSave
{
	/// <summary>
	/// Hands the whole server save to every IServerSave model in the scene; each reads its keys.
	/// </summary>
	public static void LoadServerSave(Dictionary<string, object> saveDict)
	{
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
		{
			IServerSave model = behaviour as IServerSave;
			if (model != null)
				model.LoadFromServer(saveDict);
		}
	}
}
