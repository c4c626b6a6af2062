using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

// Bundles the asset server lists: downloaded and kept when their MD5 matches, refused when it doesn't
// or when their bytes make no bundle.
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

        // A refused bundle fails with its reason, and what it loaded is unloaded.
        var damaged = new AssetBundleDTO { BundleName = bundle.BundleName, URL = bundle.URL, MD5Hash = new string('0', 32) };
        string refusal = null;
        System.Func<byte[], AssetBundle> create = AssetBundle.CreateFromBytes;
        AssetBundle loaded = null;
        AssetBundle.CreateFromBytes = bytes => loaded = create(bytes);
        assetBundles.DownloadAssetBundle(damaged, (info, error) => refusal = error ?? "");
        Assert.True(Engine.RunUntil(() => refusal != null));
        AssetBundle.CreateFromBytes = create;
        Assert.Equal("md5_mismatch: Icons", refusal);
        Assert.True(loaded == null);
        Assert.False(assetBundles.IsAssetBundleDownloaded("Icons"));
        Assert.False(assetBundles.CanAssetBundleLoadedFromCache(damaged));

        // Bytes that make no bundle fail too.
        server.State.AddBundle("Broken", new byte[] { 1, 2, 3 });
        AssetBundleDTO broken = JsonUtil.FromJson<List<AssetBundleDTO>>(server.State.BundleList().ToString()).Single(b => b.Name == "Broken");
        string failure = null;
        assetBundles.DownloadAssetBundle(broken, (info, error) => failure = error);
        Assert.True(Engine.RunUntil(() => failure != null, 5));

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
