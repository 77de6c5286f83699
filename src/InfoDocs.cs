using UnityEngine;

/// <summary>
/// Opens the info docs by name: the copy that InfoDocsUpdater fetched into the data folder when
/// there is one, else the doc shipped under Resources/gamedata/. Null when neither exists.
/// </summary>
public static class InfoDocs
{
	public static InfoDoc GetInfoDoc(string name)
	{
		string text = ReadText(name);
		return text != null ? new InfoDoc(name, text) : null;
	}

	internal static string ReadText(string name)
	{
		string text = InfoDocsUpdater.ReadUpdatedFile(name);
		if (text != null)
			return text;
		TextAsset asset = Resources.Load<TextAsset>(GHConst.RESOURCE_PATH + name);
		return asset != null ? asset.text : null;
	}
}
