using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

// The splash loader: game information, splash pictures and bundles, then on to the main menu.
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
    public void SplashLoaderFillsGameParametersDownloadsTheFirstBundleAndOnlyChecksItAtTheNextStart()
    {
        using var server = StartServer();

        Engine.LoadFirstScene("SplashScreen");

        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenuLoadingScene"));
        GameParameters parameters = Singleton<GameParameters>.Instance;
        Assert.Equal(server.State.Catalogue.GameInfo["Dances"].Count(), parameters.GameInfo.Dances.Count);
        Assert.Equal(server.State.Catalogue.Root["Splash"].Count(), parameters.SplashScreensInfo.Count);
        Assert.Equal(server.State.Bundles.Keys, parameters.AssetBundlesList.Select(a => a.Name));
        // Only the icons, marked for the first download, are fetched; dances wait until they are played.
        AssetBundles assetBundles = Singleton<AssetBundles>.Instance;
        Assert.True(assetBundles.IsAssetBundleDownloaded("Icons"));
        Assert.False(assetBundles.IsAssetBundleDownloaded("Dance_ClubNight"));

        // The next start, with the same data folder and a new server, finds the icons whole and keeps them.
        string icons = Path.Combine(Application.persistentDataPath, "assetbundles", "Icons.unity3D");
        DateTime downloaded = File.GetLastWriteTimeUtc(icons);
        using var next = GameServer.Server.Start();
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + next.Port);
        Engine.Reset(Application.persistentDataPath);
        Engine.LoadFirstScene("SplashScreen");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenuLoadingScene"));
        Assert.Equal(downloaded, File.GetLastWriteTimeUtc(icons));
        Assert.Empty(Engine.Errors);
    }
}
