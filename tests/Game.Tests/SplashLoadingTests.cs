using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The splash loader (J3): game information, splash pictures and bundles, then on to the main menu.
public class SplashLoadingTests
{
    public static GameServer.Server StartServer()
    {
        TestEngine.Start();
        var server = GameServer.Server.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        return server;
    }

    [Fact]
    public void SplashLoaderFillsGameParametersAndGoesOnToTheMainMenuLoadingScene()
    {
        using var server = StartServer();
        server.State.AddBundle("Icons_Test", AssetBundleTests.Bundle("Icons_Test", "icon_test.png"));
        server.State.AddBundle("Dance_Test", AssetBundleTests.Bundle("Dance_Test", "Dance_Test.txt"));
        ((JArray)server.State.Catalogue.GameInfo["AssetBundles"]).Add(new JObject { ["Name"] = "Icons_Test", ["FirstDownload"] = true });

        Engine.LoadFirstScene("SplashScreen");

        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenuLoadingScene"));
        GameParameters parameters = Singleton<GameParameters>.Instance;
        Assert.Equal(server.State.Catalogue.GameInfo["Dances"].Count(), parameters.GameInfo.Dances.Count);
        Assert.Equal(server.State.Catalogue.Root["Splash"].Count(), parameters.SplashScreensInfo.Count);
        Assert.Equal(new[] { "Icons_Test", "Dance_Test" }, parameters.AssetBundlesList.Select(a => a.Name).OrderByDescending(n => n));
        // Only the bundle marked for the first download is fetched; dances wait until they are played.
        AssetBundles assetBundles = Singleton<AssetBundles>.Instance;
        Assert.True(assetBundles.IsAssetBundleDownloaded("Icons_Test"));
        Assert.False(assetBundles.IsAssetBundleDownloaded("Dance_Test"));
    }
}
