using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Applies a save kept by the server to the models, and the server's values on a sync.
/// </summary>
public static class ServerSave
{
	/// <summary>
	/// Hands the whole server save to every IServerSave model in the scene; each reads its keys.
	/// </summary>
	public static void LoadServerSave(Dictionary<string, object> saveDict)
	{
		foreach (IServerSave model in Models())
			model.LoadFromServer(saveDict);
	}

	/// <summary>
	/// Asks the server for its values and hands them to every IServerSave model's SyncToServer,
	/// each checking its own keys (a new next tournament, for one). SaveModel does it each time the
	/// clock is synced with the server, so the values are read against the server's time.
	/// </summary>
	public static void Sync()
	{
		ServerAPI.Sync(delegate(ServerResponse response)
		{
			if (response.IsSuccess)
			{
				foreach (IServerSave model in Models())
					model.SyncToServer(response.GetData());
			}
		});
	}

	private static List<IServerSave> Models()
	{
		List<IServerSave> models = new List<IServerSave>();
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
		{
			IServerSave model = behaviour as IServerSave;
			if (model != null)
				models.Add(model);
		}
		return models;
	}
}
