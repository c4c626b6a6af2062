/*
 * Each test builds a user record on Server.State, adds spare parts to it, signs in and opens a
 * main menu panel. It then taps buttons through Engine and steps frames with Engine.RunUntil until
 * the client's User shows the expected change. Results are checked on both the client's User and
 * the server's UserRecord, and reads of the record inside a RunUntil condition are taken under a
 * lock on Server.State. The tests cover selling parts in the junkyard, a junkyard list that stays
 * put once left, equipping a part in the assembly, and unlocking a second robot slot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Selling and assembling the player's parts, and a second robot, against the server stand-in.
public class RobotPartsTests : MenuPlayer
{
    [Fact]
    public void SellingTwoPartsInTheJunkyardRaisesNutsAndBoltsByTheirValue()
    {
        GameServer.UserRecord player = NewUser("Ada");
        Server.State.AddPart(player, "GOLD_HEAD");
        // The spare legs are raised to level 2 before sign-in, so the client loads them at that
        // level and their sell value counts in the total checked below.
        Server.State.AddPart(player, "CONSTRUCTION_LEGS").Level = 2;
        SignIn(player);

        OpenMainMenu(MenuPanelController.MenuPanel.Junkyard);
        // The worn starter parts are not for sale; the two spare ones are listed.
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<PartElement>().Length == 2));
        // Clicking a cell toggles its selection, so clicking each listed cell once selects both
        // spare parts.
        foreach (PartElement cell in Object.FindObjectsOfType<PartElement>())
            cell.SendMessage("OnClick");
        // With both parts selected the total is 90, the amount the sale adds to the starting 1000
        // nuts and bolts.
        Assert.Equal("90", Label("lbl_total_sell_value"));

        Assert.True(Engine.Tap("btn_sell"));
        // Waits for both the new balance and the reset total, because the label is only cleared
        // once the sale has gone through.
        Assert.True(Engine.RunUntil(() => GameParameters.Instance.User.CurrencyNutsAndBolts == 1090 && Label("lbl_total_sell_value") == "0"));
        Assert.Equal(1090, player.currencyNutsAndBolts);
        // The sale leaves only the five starter parts on the server record.
        Assert.Equal(5, player.RobotParts.Count);
        // Sold cells are removed from the scene, not just hidden.
        Assert.Empty(Object.FindObjectsOfType<PartElement>());
    }

    // Left after a sale, the junkyard reloads its list on no later refresh of the user, and adds up no part put
    // on in the robot assembly, whose list of parts is the same.
    [Fact]
    public void TheJunkyardLeftAfterASaleLeavesTheListAndItsTotalAlone()
    {
        GameServer.UserRecord player = NewUser("Ada");
        Server.State.AddPart(player, "GOLD_HEAD");
        Server.State.AddPart(player, "CONSTRUCTION_LEGS");
        SignIn(player);
        User user = GameParameters.Instance.User;

        OpenMainMenu(MenuPanelController.MenuPanel.Junkyard);
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<PartElement>().Length == 2));
        OwnedPartsViewController list = Object.FindObjectOfType<OwnedPartsViewController>();
        // Single throws unless exactly one listed cell has a title other than "GOLD BOT", so this
        // also checks which two parts are listed.
        Object.FindObjectsOfType<PartElement>().Single(p => p.PartTitle != "GOLD BOT").SendMessage("OnClick");
        Assert.True(Engine.Tap("btn_sell"));
        // Selling one of the seven parts leaves six, and one cell stays listed.
        Assert.True(Engine.RunUntil(() => user.RobotParts.Count == 6 && Object.FindObjectsOfType<PartElement>().Length == 1));
        Assert.True(Engine.Tap("btn_back"));
        Engine.Run(1f);

        bool updated = false;
        System.Action done = () => updated = true;
        // The handler only sets a flag, so the test can wait for this forced refresh to finish.
        user.OnUserUpdate += done;
        user.UpdateUserData();
        Assert.True(Engine.RunUntil(() => updated));
        // A short run after the update gives any handler that reacts to it a frame before the list
        // is checked.
        Engine.Run(0.1f);
        // Passing true also counts inactive cells, so a list that was rebuilt but then hidden
        // would still fail here.
        Assert.Empty(list.GetComponentsInChildren<PartElement>(true));

        Assert.True(Engine.Tap("btn_robot"));
        Engine.Run(0.1f);
        Object.FindObjectsOfType<PartElement>().Single(p => p.PartTitle == "GOLD BOT").SendMessage("OnClick");
        Assert.True(Engine.Tap("btn_back"));
        // Three seconds let the assembly close and save before the store is opened.
        Engine.Run(3f);
        Assert.True(Engine.Tap("btn_store"));
        Engine.Run(1f);
        Assert.True(Engine.Tap("btn_junkyard"));
        Engine.Run(1f);
        Assert.Equal("0", Label("lbl_total_sell_value"));
    }

    [Fact]
    public void APartPutOnInTheAssemblyIsKeptByTheServer()
    {
        GameServer.UserRecord player = NewUser("Ada");
        // The GUID is kept so the client and the server can both be compared against the same
        // part.
        string goldHead = Server.State.AddPart(player, "GOLD_HEAD").GUID;
        SignIn(player);

        MainMenuViewController menu = OpenMainMenu(MenuPanelController.MenuPanel.Main);
        Assert.True(Engine.Tap("btn_robot"));
        Engine.Run(0.1f);
        PartElement gold = Object.FindObjectsOfType<PartElement>().Single(p => p.PartTitle == "GOLD BOT");
        gold.SendMessage("OnClick");
        // The click changes the client's first configuration at once, before the screen is left.
        Assert.Equal(goldHead, GameParameters.Instance.User.RobotConfigurations[0].Head.GUID);

        Assert.True(Engine.Tap("btn_back"));
        // The server copy is awaited under the lock, together with the main menu becoming active
        // again after back.
        Assert.True(Engine.RunUntil(() => { lock (Server.State) return player.RobotConfigurations[0].HeadGUID == goldHead && menu.gameObject.activeSelf; }));
    }

    [Fact]
    public void ASecondRobotBoughtThroughTheBankIsSwitchedTo()
    {
        GameServer.UserRecord player = NewUser("Ada");
        SignIn(player);
        OpenMainMenu(MenuPanelController.MenuPanel.Main);
        User user = GameParameters.Instance.User;

        // The slot after the last robot is for sale.
        Assert.True(Engine.Tap("btn_right_arrow"));
        // The slot after the only robot is offered for 100.
        Assert.Equal("100", Label("lbl_amount"));
        Assert.True(Engine.Tap("btn_tab_to_unlock"));
        Engine.Run(0.4f);
        // The test's own payment: the bank and the server both see it authorised.
        Ixdalor.BankDebit.AuthorizeNextForTest();
        // Both flags are needed: the bank debit alone or the server flag alone does not let the
        // purchase complete.
        Server.State.AuthorizeNewTransactions = true;
        Assert.True(Engine.Tap("btn_buy_gears"));
        // The bought slot is appended as a second configuration and selected, so index 1 is the
        // new robot.
        Assert.True(Engine.RunUntil(() => user.RobotConfigurations.Count == 2));
        Assert.Equal(1, user.SelectedRobot);
        lock (Server.State) Assert.Equal(2, player.RobotConfigurations.Count);

        // The arrows step the selected index between the two robots, 0 on the left and 1 on the
        // right.
        Assert.True(Engine.Tap("btn_left_arrow"));
        Assert.Equal(0, user.SelectedRobot);
        Assert.True(Engine.Tap("btn_right_arrow"));
        Assert.Equal(1, user.SelectedRobot);
    }
}
