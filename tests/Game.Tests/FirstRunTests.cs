// The first run's tutorial: a player without a robot is taken from the login into the robot
// parts tutorial, assembles a robot, calibrates and goes on to the tutorial dance.
using System.Linq;
using UnityEngine;
using Xunit;

public class FirstRunTests : MenuPlayer
{
    [Fact]
    public void APlayerWithoutARobotAssemblesOneCalibratesAndGoesOnToTheTutorialDance()
    {
        // Logged in once, then left without robot parts and robots, as Settings' reset tutorials leaves a player.
        Engine.LoadFirstScene("LoginScene");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "MainMenu"));
        Result reset = null;
        UserDAL.ResetRobotPartsAndConfigs(r => reset = r);
        Assert.True(Engine.RunUntil(() => reset != null) && reset.Success);

        Application.LoadLevel("LoginScene");
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "RobotPartsTutorial"));
        User user = GameParameters.Instance.User;
        Assert.True(user.IsFirstTimeTutorial);
        Engine.Run(0.2f);
        Assert.True(Engine.Tap("btn_ok"));

        // The third of the three tutorial parts of each slot, head to legs (the gold set's), and the robot confirmed.
        for (int slot = 0; slot < 5; slot++)
        {
            Assert.True(Engine.Tap("btn_equip_part_2"));
            Engine.Run(0.2f);
            Assert.True(Engine.Tap("btn_continue"));
        }
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_yes") != null));
        Assert.True(Engine.Tap("btn_yes"));

        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<CalibrationViewController>() != null && GameObject.Find("btn_popup_ok") != null));
        GameServer.UserRecord record = Server.State.Users[user.ID];
        GameServer.RobotConfig robot = record.RobotConfigurations.Single();
        Assert.All(new[] { robot.HeadGUID, robot.TorsoGUID, robot.ArmLeftGUID, robot.ArmRightGUID, robot.LegsGUID },
            guid => Assert.Equal("GOLD", (string)Server.State.Catalogue.PartById(record.RobotParts.Single(p => p.GUID == guid).RobotPartInfoID)["SetIdentifier"]));

        Assert.True(Engine.Tap("btn_popup_ok"));
        for (int tap = 0; tap < 8; tap++)
        {
            Engine.Run(0.4f);
            Assert.True(Engine.Tap("btn_tap_to_the_beat"));
        }
        Assert.True(Engine.RunUntil(() => GameObject.Find("btn_popup_ok") != null));
        Assert.True(Engine.Tap("btn_popup_ok"));
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "DanceSceneLoadingScene"));
        // The dance scene plays the first song's tutorial dance in its place.
        Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "DanceScene"));
        Engine.Run(0.2f);
        Assert.Equal(GameParameters.Instance.GameInfo.Dances[0].StartsTutorial, user.SelectedDance.ID);
    }
}
