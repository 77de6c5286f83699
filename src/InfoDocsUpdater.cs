using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Keeps the server's info docs (GHConst.SERVER_INFO_FILES) in the data folder
/// (persistentDataPath/gamedata/NAME.csv), where InfoDocs reads them before the shipped ones.
/// </summary>
public static class InfoDocsUpdater
{
	private static string Folder
	{
		get { return Path.Combine(Application.persistentDataPath, GHConst.RESOURCE_PATH); }
	}

	private static string FilePath(string name)
	{
		return Path.Combine(Folder, name + ".csv");
	}

	internal static string ReadUpdatedFile(string name)
	{
		string path = FilePath(name);
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	/// <summary>
	/// Removes every fetched doc, so the shipped ones are read again.
	/// </summary>
	public static void ClearFiles()
	{
		if (Directory.Exists(Folder))
			Directory.Delete(Folder, true);
	}

	/// <summary>
	/// Asks the server for the docs that differ from the local ones (sending the MD5 of each
	/// local text), stores what comes back, then calls onComplete. Without an answer the local
	/// docs stay as they are and onComplete is still called.
	/// </summary>
	public static void Run(Action onComplete)
	{
		Dictionary<string, object> hashes = new Dictionary<string, object>();
		foreach (string name in GHConst.SERVER_INFO_FILES)
			hashes[name] = Hash(InfoDocs.ReadText(name));

		ServerAPI.GetInfoDocs(hashes, (ServerResponse response) => {
			Dictionary<string, object> docs = response.IsSuccess ? response.GetValueOrDefault<Dictionary<string, object>>("docs", null) : null;
			if (docs != null)
			{
				Directory.CreateDirectory(Folder);
				foreach (KeyValuePair<string, object> doc in docs)
				{
					if (Array.IndexOf(GHConst.SERVER_INFO_FILES, doc.Key) >= 0 && doc.Value is string)
						File.WriteAllText(FilePath(doc.Key), (string)doc.Value);
				}
			}
			if (onComplete != null)
				onComplete();
		});
	}

	private static string Hash(string text)
	{
		if (text == null)
			return string.Empty;
		using (MD5 md5 = MD5.Create())
		{
			StringBuilder hex = new StringBuilder();
			foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
				hex.Append(b.ToString("x2"));
			return hex.ToString();
		}
	}
}
