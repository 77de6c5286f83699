using System.Collections.Generic;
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

	/// <summary>
	/// Reads an improvements doc (Level, Amount) into its levels and amounts, by rising level.
	/// </summary>
	public static void LoadImprovements(string name, List<int> levels, List<double> amounts)
	{
		InfoDoc doc = GetInfoDoc(name);
		if (doc == null)
			return;
		SortedDictionary<int, double> rows = new SortedDictionary<int, double>();
		for (int i = 0; i < doc.GetRowCount(); i++)
		{
			int level;
			double amount;
			if (doc.TryGetCell<int>(i, "Level", out level) && doc.TryGetCell<double>(i, "Amount", out amount))
				rows[level] = amount;
		}
		levels.AddRange(rows.Keys);
		amounts.AddRange(rows.Values);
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
