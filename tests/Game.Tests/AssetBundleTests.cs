using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using UnityEngine;
using Xunit;

// Bundles the asset server lists: downloaded and kept when their MD5 matches, refused when it doesn't.
public class AssetBundleTests
{
    // A stand-in bundle: a zip whose first entry is the AssetBundleMetaData JSON, then the assets it names.
    public static byte[] Bundle(string name, params string[] assets)
    {
        var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            var meta = "{\"Name\":\"" + name + "\",\"ObjectsList\":[" + string.Join(",", assets.Select(a => "\"" + Path.GetFileNameWithoutExtension(a) + "\"")) + "]}";
            foreach (var (entry, text) in new[] { (name + "_meta.txt", meta) }.Concat(assets.Select(a => (a, a))))
                using (var writer = new StreamWriter(zip.CreateEntry(entry).Open(), Encoding.UTF8))
                    writer.Write(text);
        }
        return stream.ToArray();
    }

    [Fact]
    public void ListedBundleIsKeptWhenItsMd5MatchesAndRefusedWhenNot()
    {
        TestEngine.Start();
        using var server = GameServer.Server.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        server.State.AddBundle("Icons_Test", Bundle("Icons_Test", "icon_test.png"));

        // The list as the asset server serves it (GameInfoDAL.GetAssetBundleInfo waits on ServerCall).
        AssetBundleDTO bundle = JsonUtil.FromJson<List<AssetBundleDTO>>(server.State.BundleList().ToString()).Single();
        AssetBundles assetBundles = Singleton<AssetBundles>.Instance;

        var damaged = new AssetBundleDTO { BundleName = bundle.BundleName, URL = bundle.URL, MD5Hash = new string('0', 32) };
        bool refused = false;
        assetBundles.DownloadAssetBundle(damaged, (info, error) => refused = true);
        Assert.True(Engine.RunUntil(() => refused));
        Assert.False(assetBundles.IsAssetBundleDownloaded("Icons_Test"));
        Assert.False(assetBundles.CanAssetBundleLoadedFromCache(damaged));

        bool kept = false;
        assetBundles.DownloadAssetBundle(bundle, (info, error) => kept = error == null);
        Assert.True(Engine.RunUntil(() => kept));
        Assert.True(assetBundles.IsAssetBundleDownloaded("Icons_Test"));
        Assert.True(assetBundles.CanAssetBundleLoadedFromCache(bundle));

        Object icon = null;
        assetBundles.LoadAsset("icon_test", "Icons/", true, asset => icon = asset);
        Assert.True(Engine.RunUntil(() => icon != null));
        Assert.IsType<Texture2D>(icon);
        Assert.Empty(Engine.Errors);
    }
}
