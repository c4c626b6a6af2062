/*
 * Asks MenuPanelController for the store panel, then loads the splash screen and waits until the
 * main menu has opened the store as its active panel, with the menu as the store's way back.
 */
using UnityEngine;
using Xunit;

// The main menu opens the panel MenuPanelController was asked for.
public class MainMenuTests
{
    [Fact]
    public void MainMenuOpensThePanelMenuPanelControllerWasAskedFor()
    {
        using var server = SplashLoadingTests.StartServer();
        MenuPanelController.SetMenuPanel(MenuPanelController.MenuPanel.MoreBatteries);
        MainMenuViewController.currentActivePanel = null; // a static left by an earlier test

        Engine.LoadFirstScene("SplashScreen");

        Assert.True(Engine.RunUntil(() => MainMenuViewController.currentActivePanel is StoreViewController));
        StoreViewController store = Object.FindObjectOfType<StoreViewController>();
        Assert.True(store.gameObject.activeSelf);
        Assert.Same(Object.FindObjectOfType<MainMenuViewController>(), store.backViewController);
        // Once the menu has opened the store, the requested panel reads Main again, not
        // MoreBatteries.
        Assert.Equal(MenuPanelController.MenuPanel.Main, MenuPanelController.CurrentMenuPanel);
    }
}
