/*
 * Drives the loading scene and the services it calls: the identifier check that halts it, the
 * server time call, the info-doc refresh that rewrites stale local copies, and asset bundle
 * download, caching and unloading. Each test starts the scene itself. Tests that call the server
 * directly run ServerAPI.Init first.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class LoadingSceneTests
{
    [Fact]
    public void IdentifierCheckStopsTheLoadingSceneAtItsDialog()
    {
        // After two seconds the check has shown a dialog saying the identifier is not valid, no
        // request has reached the server and no game controller exists.
        World.Start("LoadingScene", seconds: 2f);
        Assert.Contains(Phone.Dialogs, d => d.Message.Contains("not valid"));
        Assert.Empty(GameServer.Requests);
        Assert.Null(Object.FindObjectOfType<GameController>());
    }

    [Fact]
    public void ServerTimeComesFromTheServer()
    {
        World.Start("LoadingScene");
        // Moving the server's clock two days forward must move the date it reports by the same two
        // days, compared in UTC.
        GameServer.AdvanceTime(System.TimeSpan.FromDays(2));
        ServerResponse answer = null;
        ServerAPI.Init("no_ad_id", "", "");
        ServerAPI.ServerTime(r => answer = r);
        Engine.Step(5);
        Assert.True(answer.IsSuccess);
        Assert.Equal(GameServer.StartDate.AddDays(2).Date, System.DateTime.Parse(answer.GetString("server_time", "")).ToUniversalTime().Date);
    }

    [Fact]
    public void InfoDocsUpdaterStoresTheDocsThatDiffer()
    {
        string data = World.Start("LoadingScene");
        Directory.CreateDirectory(Path.Combine(data, "gamedata"));
        // A stale local copy of the server vars doc: the updater must overwrite it and call its
        // callback, and ClearFiles must then delete it.
        File.WriteAllText(Path.Combine(data, "gamedata", "ServerVarsInfo.csv"), "stale");
        bool done = false;
        ServerAPI.Init("no_ad_id", "", "");
        InfoDocsUpdater.Run(() => done = true);
        Engine.Step(5);
        Assert.True(done);
        Assert.NotEqual("stale", File.ReadAllText(Path.Combine(data, "gamedata", "ServerVarsInfo.csv")));
        InfoDocsUpdater.ClearFiles();
        Assert.False(File.Exists(Path.Combine(data, "gamedata", "ServerVarsInfo.csv")));
    }

    // The loading scene with the bundle model and controller; the first bundle's ID.
    static string StartWithTheBundles()
    {
        World.Start("LoadingScene");
        World.Make(typeof(AssetBundleModel), typeof(AssetBundleController));
        // The model is initialised before its list of bundle IDs is read.
        AssetBundleModel.Instance.InitializeModel();
        return AssetBundleModel.Instance.GetAllAssetBundleIDs().First();
    }

    [Fact]
    public void AssetBundlesAreCachedFromTheBundleHost()
    {
        string id = StartWithTheBundles();
        // A bundle is not cached before its first download and is cached after it.
        Assert.False(AssetBundleController.isCached(id));
        AssetBundle bundle = null;
        AssetBundleController.Instance.DownloadAssetBundle(id, b => bundle = b);
        Engine.Step(5);
        Assert.NotNull(bundle);
        Assert.True(AssetBundleController.isCached(id));
    }

    [Fact]
    public void ABundleLoadedAgainAfterAForcedUnloadStaysLoadedPastTheOldDelay()
    {
        string id = StartWithTheBundles();
        AssetBundle first = null, second = null, third = null;
        AssetBundleController.Instance.DownloadAssetBundle(id, b => first = b);
        Engine.Step(5);
        // A normal unload, then a forced one, after which the first bundle compares equal to null
        // under UnityEngine.Object's ==. Loading again and waiting 11 seconds must leave the
        // second bundle loaded, so the third request returns the same object.
        AssetBundleController.Instance.UnloadBundle(id);
        AssetBundleController.Instance.UnloadBundle(id, true);
        AssetBundleController.Instance.DownloadAssetBundle(id, b => second = b);
        Engine.RunSeconds(11f);
        AssetBundleController.Instance.DownloadAssetBundle(id, b => third = b);
        Assert.True(first == null && second != null);
        Assert.Same(second, third);
    }
}
