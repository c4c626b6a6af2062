using System.Linq;
using UnityEngine;
using Xunit;

// Selling, assembling and repairing the player's parts against the server stand-in.
public class RobotPartsTests : MenuPlayer
{
    [Fact]
    public void SellingTwoPartsInTheJunkyardRaisesNutsAndBoltsByTheirValue()
    {
        GameServer.UserRecord player = NewUser("Ada");
        Server.State.AddPart(player, "GOLD_HEAD");
        Server.State.AddPart(player, "CONSTRUCTION_LEGS").Level = 2;
        SignIn(player);

        OpenMainMenu(MenuPanelController.MenuPanel.Junkyard);
        // The worn starter parts are not for sale; the two spare ones are listed.
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<PartElement>().Length == 2));
        foreach (PartElement cell in Object.FindObjectsOfType<PartElement>())
            cell.SendMessage("OnClick");
        Assert.Equal("90", Label("lbl_total_sell_value"));

        Assert.True(Engine.Tap("btn_sell"));
        Assert.True(Engine.RunUntil(() => GameParameters.Instance.User.CurrencyNutsAndBolts == 1090 && Label("lbl_total_sell_value") == "0"));
        Assert.Equal(1090, player.currencyNutsAndBolts);
        Assert.Equal(5, player.RobotParts.Count);
        Assert.Empty(Object.FindObjectsOfType<PartElement>());
    }

    [Fact]
    public void APartPutOnInTheAssemblyIsKeptByTheServer()
    {
        GameServer.UserRecord player = NewUser("Ada");
        string goldHead = Server.State.AddPart(player, "GOLD_HEAD").GUID;
        SignIn(player);

        MainMenuViewController menu = OpenMainMenu(MenuPanelController.MenuPanel.Main);
        Assert.True(Engine.Tap("btn_robot"));
        Engine.Run(0.1f);
        PartElement gold = Object.FindObjectsOfType<PartElement>().Single(p => p.PartTitle == "GOLD BOT");
        gold.SendMessage("OnClick");
        Assert.Equal(goldHead, GameParameters.Instance.User.RobotConfigurations[0].Head.GUID);

        Assert.True(Engine.Tap("btn_back"));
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
        Assert.Equal("100", Label("lbl_amount"));
        Assert.True(Engine.Tap("btn_tab_to_unlock"));
        Engine.Run(0.4f);
        // The test's own payment: the bank and the server both see it authorised.
        Ixdalor.BankDebit.AuthorizeNextForTest();
        Server.State.AuthorizeNewTransactions = true;
        Assert.True(Engine.Tap("btn_buy_gears"));
        Assert.True(Engine.RunUntil(() => user.RobotConfigurations.Count == 2));
        Assert.Equal(1, user.SelectedRobot);
        lock (Server.State) Assert.Equal(2, player.RobotConfigurations.Count);

        Assert.True(Engine.Tap("btn_left_arrow"));
        Assert.Equal(0, user.SelectedRobot);
        Assert.True(Engine.Tap("btn_right_arrow"));
        Assert.Equal(1, user.SelectedRobot);
    }

    RobotPartData repaired;

    // A player whose head of the given level broke in a dance and who owns one more part, signed in, with the
    // results screen's repair popup open on the head; repaired is set when a repair succeeds.
    (GameServer.UserRecord, GameServer.RobotPart, string) RepairingABrokenHead(int level, string spareKey)
    {
        GameServer.UserRecord player = NewUser("Ada");
        GameServer.RobotPart head = player.RobotParts.Single(p => p.GUID == player.RobotConfigurations[0].HeadGUID);
        head.Durability = 0;
        head.Level = level;
        string spare = Server.State.AddPart(player, spareKey).GUID;
        SignIn(player);

        var evolution = (RobotPartEvolutionViewController)Engine.CreateBlank(typeof(RobotPartEvolutionViewController), true);
        evolution.repairPopup.OnRepairSuccessfull += part => repaired = part;
        Assert.True(Engine.Tap("btn_head_repair"));
        return (player, head, spare);
    }

    [Fact]
    public void ABrokenPartIsRepairedWithScrapAndNutsAndBoltsForTheRest()
    {
        var (player, head, scrap) = RepairingABrokenHead(3, "MAID_LEGS");
        Object.FindObjectsOfType<PartElement>().Single().SendMessage("OnClick");
        // The maid head at level 3 needs 3 x 10, the scrap legs give 10, nuts and bolts the other 20.
        Assert.Equal("20", Label("lbl_repair_nuts_and_bolts"));

        Assert.True(Engine.Tap("btn_repair_scrap"));
        Assert.True(Engine.RunUntil(() => repaired != null));
        Assert.Equal(100, repaired.robotPart.Durability);
        Assert.Equal(980, player.currencyNutsAndBolts);
        Assert.DoesNotContain(player.RobotParts, p => p.GUID == scrap);
    }

    [Fact]
    public void GearsForARepairGoThroughTheBankWhichRefusesAndADuplicateRepairs()
    {
        var (player, head, duplicate) = RepairingABrokenHead(1, "MAID_HEAD");
        Assert.True(Engine.Tap("btn_repair_gears"));
        Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<SpinnerPopupViewController>().Length == 0));
        lock (Server.State) Assert.False(Server.State.Transactions.Values.Single().Settled);
        Assert.Equal(0, head.Durability);
        Assert.Null(repaired);

        // The duplicate makes up the whole repair value, so no nuts and bolts are taken.
        Assert.True(Engine.Tap("btn_repair_duplicate"));
        Assert.True(Engine.RunUntil(() => repaired != null));
        Assert.Equal(100, repaired.robotPart.Durability);
        Assert.Equal(1000, player.currencyNutsAndBolts);
        Assert.DoesNotContain(player.RobotParts, p => p.GUID == duplicate);
    }
}
