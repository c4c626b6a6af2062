/*
 * The Boot scene sets the screen to never sleep, is still loaded at 0.5 s, has loaded LoginScene
 * by 0.55 s, leaves no IxdalorInitializer behind, and logs no errors.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootSceneLoadsLoginSceneHalfASecondAfterInit()
    {
        TestEngine.Start();
        Engine.LoadFirstScene("Boot");

        Engine.Run(0.5f);
        Assert.Equal("Boot", Application.loadedLevelName);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);

        Engine.Run(0.05f);
        Assert.Equal("LoginScene", Application.loadedLevelName);
        Assert.Null(Object.FindObjectOfType<IxdalorInitializer>());
        Assert.Empty(Engine.Errors);
    }
}
