// Stand-in for the game's asset-bundle host (GHConst.ASSET_BUNDLE_ROOT_URL, reached through the WWW stand-in):
// ROOT + BundleURL + "." + platform answers an AssetBundle named BundleURL for each BundleURL that the
// AssetBundleInfo doc under Resources/gamedata/ lists, else "404 Not Found". The bundle holds blank placeholders for
// the asset names in the doc's optional "Assets" column (separated by ';'): a Texture2D for .png/.jpg, else an empty
// TextAsset. The game's bundles hold no real art here.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class AssetBundleServer
{
    public static readonly List<string> Downloads = new List<string>();

    public static void Register(string url = "https://assets.example/assetbundles/")
    {
        WWW.RegisterHandler(url, (u, postData, headers) => Answer(u.Substring(url.Length)));
    }

    static WWWReply Answer(string file)
    {
        Downloads.Add(file);
        string bundleURL = file.Contains('.') ? file.Substring(0, file.LastIndexOf('.')) : file;
        string path = Path.Combine(Engine.ResourcesPath, "gamedata", "AssetBundleInfo.csv");
        string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        if (lines.Length == 0) return new WWWReply { error = "404 Not Found" };
        var header = new List<string>(Array.ConvertAll(lines[0].Split(','), c => c.Trim()));
        int urlCol = header.IndexOf("BundleURL"), assetsCol = header.IndexOf("Assets");
        for (int i = 1; i < lines.Length; i++)
        {
            string[] cells = lines[i].Split(',');
            if (urlCol < 0 || urlCol >= cells.Length || cells[urlCol].Trim() != bundleURL) continue;
            var bundle = new AssetBundle(bundleURL);
            if (assetsCol >= 0 && assetsCol < cells.Length)
                foreach (var raw in cells[assetsCol].Split(';'))
                {
                    string name = raw.Trim(), ext = Path.GetExtension(name).ToLowerInvariant();
                    if (name == "") continue;
                    bundle.assets[name] = ext == ".png" || ext == ".jpg" ? new Texture2D { name = name } : new TextAsset(name, "", null);
                }
            return new WWWReply { assetBundle = bundle };
        }
        return new WWWReply { error = "404 Not Found" };
    }
}
