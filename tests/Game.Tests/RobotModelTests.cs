/*
 * The constructor puts a small game info into GameParameters: parts 1–5 of a gold set and a silver
 * head 6, each set with one affinity. UserWithRobot builds a User from a UserDTO whose robot names
 * its parts by GUID. Replay builds a ReplayDTO that names its parts by info ID. The tests check
 * how User, UserRobotConfiguration and ReplayDTO resolve both kinds of reference against that game
 * info.
 */
using System.Collections.Generic;
using Xunit;

// The user's parts and robots as User and ReplayDTO read them against the game info.
public class RobotModelTests
{
    public RobotModelTests()
    {
        TestEngine.Start();
        // Parts 1-5 are the gold set, part 6 is a silver head.
        var gameInfo = new GameInfoDTO();
        string[] types = { "legs", "torso", "arm_left", "arm_right", "head" };
        // The types run legs, torso, left arm, right arm, head, so ID 5 is the gold head.
        // Replay(5) is therefore all gold, and Replay(6) swaps in the silver head.
        for (int i = 0; i < 5; i++)
            gameInfo.RobotParts.Add(new RobotPartInfoDTO { ID = i + 1, Type = types[i], AssetIdentifier = "RobotGold_Prefab", SetIdentifier = "gold" });
        gameInfo.RobotParts.Add(new RobotPartInfoDTO { ID = 6, Type = "head", AssetIdentifier = "RobotSilver_Prefab", SetIdentifier = "silver" });
        gameInfo.RobotSets.Add(new RobotSetInfoDTO { ID = "1", SetIdentifier = "gold", Affinitys = { "Club" } });
        gameInfo.RobotSets.Add(new RobotSetInfoDTO { ID = "2", SetIdentifier = "silver", Affinitys = { "Pop" } });
        GameParameters.Instance.GameInfo = gameInfo;
    }

    // A user owning parts g1-g5 (info 1-5, g3 busted) worn as one robot.
    static User UserWithRobot()
    {
        var dto = new UserDTO { RobotParts = new List<RobotPart>(), RobotConfigurations = new List<UserRobotConfigurationDTO>() };
        for (int i = 1; i <= 5; i++)
            dto.RobotParts.Add(new RobotPart { GUID = "g" + i, RobotPartInfoID = i, Level = 1, Durability = i == 3 ? 0 : 10 });
        dto.RobotConfigurations.Add(new UserRobotConfigurationDTO { LegsGUID = "g1", TorsoGUID = "g2", ArmLeftGUID = "g3", ArmRightGUID = "g4", HeadGUID = "g5", CircuitBoardID = "cb1" });
        var user = new User();
        user.UpdateFromUserDTO(dto);
        return user;
    }

    static ReplayDTO Replay(int headId)
    {
        return new ReplayDTO { RobotPartInfoLegsID = 1, RobotPartInfoTorsoID = 2, RobotPartInfoArmLeftID = 3, RobotPartInfoArmRightID = 4, RobotPartInfoHeadID = headId, CircuitBoardInfoID = "cb1" };
    }

    [Fact]
    public void UpdateFromUserDTOResolvesConfigurationGuidsToTheUsersParts()
    {
        User user = UserWithRobot();

        UserRobotConfiguration robot = user.RobotConfigurations[0];
        // Slots index in the DTO's order from legs to head, and Assert.Same checks that each slot
        // holds the very part object from RobotParts.
        for (int i = 0; i < 5; i++)
            Assert.Same(user.RobotParts[i], robot[i]);
        Assert.Null(robot.Accessory);
    }

    [Fact]
    public void GetRobotConfigurationMarksAPartWithNoDurabilityDamaged()
    {
        RobotConstructorUtil.Configuration configuration = UserWithRobot().GetRobotConfiguration();

        Assert.Equal(new[] { false, false, true, false, false }, configuration.Damaged);
        Assert.All(configuration.Models, model => Assert.Equal("RobotGold_Prefab", model));
        Assert.Equal("cb1", configuration.CircuitBoardID);
    }

    [Fact]
    public void FivePartsOfOneSetAreAnAffinitySetAndMixedSetsAreNot()
    {
        User user = GameParameters.Instance.User;

        // The replay's info IDs are looked up in the game info the constructor set.
        RobotAffinityConfiguration gold = user.GetRobotAffinityConfigurationFromDTO(Replay(5));
        Assert.True(gold.IsAffinityRobotSet);
        // Index 4 is the head, whose gold set carries the Club affinity.
        Assert.Contains("Club", gold[4].Affintys);
        // Head 6 belongs to the silver set, so the five parts span two sets.
        Assert.False(user.GetRobotAffinityConfigurationFromDTO(Replay(6)).IsAffinityRobotSet);
    }

    [Fact]
    public void ReplayRobotConfigurationHoldsTheModelsOfItsParts()
    {
        RobotConstructorUtil.Configuration configuration = Replay(6).GetRobotConfiguration();

        // Models follow slot order, so the silver head from Replay(6) lands last, after four gold
        // parts.
        Assert.Equal(new[] { "RobotGold_Prefab", "RobotGold_Prefab", "RobotGold_Prefab", "RobotGold_Prefab", "RobotSilver_Prefab" }, configuration.Models);
        Assert.Equal("cb1", configuration.CircuitBoardID);
    }
}
