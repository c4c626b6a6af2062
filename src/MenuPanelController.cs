using UnityEngine;

/// <summary>
/// Remembers the panel the main menu opens the next time it loads. The value is static, so it
/// survives the scene loads through MainMenuLoadingScene; the main menu sets it back to Main once
/// it has opened the panel.
/// </summary>
public static class MenuPanelController
{
	public enum MenuPanel
	{
		Main,
		Solo,
		Battle,
		MoreBatteries,
		BoxSpace,
		Junkyard
	}

	private static MenuPanel menuPanel = MenuPanel.Main;

	public static MenuPanel CurrentMenuPanel
	{
		get { return menuPanel; }
	}

	public static void SetMenuPanel(MenuPanel panel)
	{
		menuPanel = panel;
	}
}
