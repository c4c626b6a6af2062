using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

// Bundles the asset server lists: downloaded and kept when their MD5 matches, refused when it doesn't.
public class AssetBundleTests
{
    [Fact]
    public void ListedBundleIsKeptWhenItsMd5MatchesAndRefusedWhenNot()
    {
        TestEngine.Start();
        using var server = GameServer.Server.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);

        // The list as the asset server serves it (GameInfoDAL.GetAssetBundleInfo waits on ServerCall).
        AssetBundleDTO bundle = JsonUtil.FromJson<List<AssetBundleDTO>>(server.State.BundleList().ToString()).Single(b => b.Name == "Icons");
        AssetBundles assetBundles = Singleton<AssetBundles>.Instance;

        var damaged = new AssetBundleDTO { BundleName = bundle.BundleName, URL = bundle.URL, MD5Hash = new string('0', 32) };
        bool refused = false;
        assetBundles.DownloadAssetBundle(damaged, (info, error) => refused = true);
        Assert.True(Engine.RunUntil(() => refused));
        Assert.False(assetBundles.IsAssetBundleDownloaded("Icons"));
        Assert.False(assetBundles.CanAssetBundleLoadedFromCache(damaged));

        bool kept = false;
        assetBundles.DownloadAssetBundle(bundle, (info, error) => kept = error == null);
        Assert.True(Engine.RunUntil(() => kept));
        Assert.True(assetBundles.IsAssetBundleDownloaded("Icons"));
        Assert.True(assetBundles.CanAssetBundleLoadedFromCache(bundle));

        // The placeholder icons are blank pictures under the names the catalogue gives.
        Object icon = null;
        assetBundles.LoadAsset("icon_batteries", "Icons/", true, asset => icon = asset);
        Assert.True(Engine.RunUntil(() => icon != null));
        Assert.IsType<Texture2D>(icon);
        Assert.Empty(Engine.Errors);
    }
}
