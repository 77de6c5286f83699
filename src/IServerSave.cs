using System.Collections.Generic;

/// <summary>
/// A model whose state is also kept by the server: written into a server save, read back from
/// one (ServerSave.LoadServerSave), and checked against the server's values on a sync.
/// </summary>
public interface IServerSave
{
	void SyncToServer(Dictionary<string, object> data);
	void SaveToServer(Dictionary<string, object> saveDict);
	void LoadFromServer(Dictionary<string, object> saveDict);
}
