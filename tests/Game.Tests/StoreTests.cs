/*
 * Drives the store's items list, its filters, the gacha and the bank. OpenItems opens the items
 * tab and activates the filter panel. Offered reads the titles of the numbered list cells in
 * numeric order, and AlertAfter taps a button and waits for a non-empty alert message. OpenGacha
 * opens the robot shipments and waits until the pools have loaded. The tests compare the server
 * record's currency, battery charge, parts and transactions with what the screen showed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The store, the gacha and the Ixdalor bank (which never sells) against the server stand-in.
public class StoreTests : MenuPlayer
{
    static StoreViewController OpenItems()
    {
        OpenMainMenu(MenuPanelController.MenuPanel.Main);
        Assert.True(Engine.Tap("btn_store"));
        Engine.Run(0.5f);
        Assert.True(Engine.Tap("btn_items"));
        Engine.Run(0.5f);
        StoreViewController store = Object.FindObjectOfType<StoreViewController>();
        // The filter panel is part of the store screen, which a scene file would hold active.
        store.filterViewController.gameObject.SetActive(true);
        Engine.Frame();
        return store;
    }

    /// <summary>
    /// Only cells whose name parses as an integer count, which skips the padding cell, and sorting
    /// by the parsed number puts "10" after "9".
    /// </summary>
    static string[] Offered() => Object.FindObjectsOfType<StoreListViewCell>().Where(c => int.TryParse(c.name, out _))
        .OrderBy(c => int.Parse(c.name)).Select(c => c.Title).ToArray();

    static string AlertAfter(string tap)
    {
        Assert.True(Engine.Tap(tap));
        // The null-conditional makes the comparison false while the label is missing, so the
        // condition waits instead of throwing.
        Assert.True(Engine.RunUntil(() => GameObject.Find("lbl_alert_popup_message")?.GetComponent<UILabel>().text.Length > 0));
        return Label("lbl_alert_popup_message");
    }

    [Fact]
    public void ABatteryPackBoughtWithNutsAndBoltsTakesItsPrice()
    {
        GameServer.UserRecord player = NewUser("Ada");
        int charge = player.BatteryCharge;
        SignIn(player);
        OpenItems();
        Assert.Equal("Battery Pack", Label("lbl_part_title"));

        Assert.True(Engine.Tap("btn_buy"));
        Engine.Run(0.5f);
        // A new user starts with 1000 nuts and bolts, so 800 afterwards means the pack cost 200,
        // and it adds 10 charge.
        Assert.Equal("Enjoy your BATTERIES Battery Pack", AlertAfter("btn_buy_cpu"));
        Assert.Equal(800, player.currencyNutsAndBolts);
        Assert.Equal(charge + 10, player.BatteryCharge);
    }

    [Fact]
    public void ABoardBoughtWithNutsAndBoltsLeavesTheStore()
    {
        SignIn(NewUser("Ada"));
        OpenItems();
        Assert.True(Engine.Tap("btn_filter_circuit_boards"));
        Engine.Frame();
        Assert.True(Engine.Tap("btn_buy"));
        Engine.Run(0.5f);
        AlertAfter("btn_buy_cpu");
        // Told of the purchase, the store reloads its list once the user data is fresh.
        Assert.True(Engine.RunUntil(() => Offered().Length == 0, 5));
    }

    [Fact]
    public void AnItemTheUserCannotAffordIsRefused()
    {
        GameServer.UserRecord player = NewUser("Ada");
        // 150 is less than the 200 that the battery pack took in the test above.
        player.currencyNutsAndBolts = 150;
        SignIn(player);
        OpenItems();

        Assert.True(Engine.Tap("btn_buy"));
        Engine.Run(0.5f);
        Assert.Equal("Insufficient nuts and bolts!", AlertAfter("btn_buy_cpu"));
        Assert.Equal(150, player.currencyNutsAndBolts);
    }

    [Fact]
    public void TheFiltersOfferTheChosenCategoriesAndNoBoardTheUserOwns()
    {
        GameServer.UserRecord player = NewUser("Ada");
        SignIn(player);
        OpenItems();
        // With no filter chosen all six items are offered.
        Assert.Equal(6, Offered().Length);

        Assert.True(Engine.Tap("btn_filter_circuit_boards"));
        Assert.Equal(new[] { "Street Board" }, Offered());
        // Filters add to each other: boards plus items gives four titles, listed in the order the
        // store holds them.
        Assert.True(Engine.Tap("btn_filter_items"));
        Assert.Equal(new[] { "Battery Pack", "Garage Space", "Jumper Cable", "Street Board" }, Offered());
        Assert.True(Engine.Tap("btn_filter_items"));
        Assert.True(Engine.Tap("btn_filter_currency"));
        // Items was switched off and currency switched on, so the board stays and the two currency
        // offers join it.
        Assert.Equal(new[] { "Street Board", "100 Gears", "1000 Nuts and Bolts" }, Offered());

        // The Street board, once owned, is no longer for sale.
        GameParameters.Instance.User.CircuitBoardIDList.Add("2");
        Assert.True(Engine.Tap("btn_filter_currency"));
        // With currency off only the board filter is left, and its one board is now owned, so
        // nothing is offered.
        Assert.Empty(Offered());

        // The padding after the last item only fills space: a tap on it selects nothing.
        Assert.True(Engine.Tap("Padding cell"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GearsForRealMoneyOpenTheBankWhichSellsNothing()
    {
        GameServer.UserRecord player = NewUser("Ada");
        SignIn(player);
        OpenItems();
        Assert.True(Engine.Tap("btn_filter_currency"));
        Engine.Frame();
        Assert.Equal("100 Gears", Label("lbl_part_title"));
        // Earlier social service calls are cleared so that the check below sees only this
        // purchase.
        Ixdalor.SocialService.Calls.Clear();

        Assert.True(Engine.Tap("btn_buy"));
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<ExternalBackGroundPopup>() != null));
        // The popup appears and then closes, and nothing is charged or recorded on the server.
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<ExternalBackGroundPopup>() == null));
        Assert.Contains("openBankDialog", Ixdalor.SocialService.Calls);
        Assert.Equal(1000, player.currencyNutsAndBolts);
        Assert.Empty(Server.State.Transactions);
    }

    static GachaViewController OpenGacha()
    {
        MainMenuViewController menu = OpenMainMenu(MenuPanelController.MenuPanel.Main);
        // The robot the main menu shows, which a scene file would hold active.
        menu.storeMenuViewController.switchRobotViewController.gameObject.SetActive(true);
        Assert.True(Engine.Tap("btn_store"));
        Engine.Run(0.5f);
        Assert.True(Engine.Tap("btn_robots"));
        GachaViewController gacha = menu.storeMenuViewController.gachaViewController;
        Assert.True(Engine.RunUntil(() => gacha.gachaPoolList.Count > 0));
        Engine.Run(0.2f);
        return gacha;
    }

    [Fact]
    public void APartDrawnFromTheGachaIsPaidWithNutsAndBoltsAndEquipped()
    {
        GameServer.UserRecord player = NewUser("Ada");
        // A fixed seed makes the gacha draw the same part on every run.
        Server.State.Random = new System.Random(7);
        SignIn(player);
        GachaViewController gacha = OpenGacha();
        Assert.Equal("ROBOT SHIPMENT", Label("lbl_gacha_title"));
        // The padding after the last pool only fills space: a tap on it selects nothing.
        Assert.True(Engine.Tap("Padding cell"));
        Assert.Empty(Engine.Errors);

        Assert.True(Engine.Tap("btn_buy_gacha"));
        Engine.Run(0.4f);
        // Cancelled, and at once opened again while it still fades out, the popup stays.
        Assert.True(Engine.Tap("btn_popup_cancel"));
        Assert.True(Engine.Tap("btn_buy_gacha"));
        Engine.Run(0.4f);
        Assert.True(Engine.Tap("btn_popup_accept"));
        GachaRewardViewController reward = gacha.gachaPopup.GachaReward;
        Assert.True(Engine.RunUntil(() => reward.gameObject.activeSelf && !gacha.gameObject.activeSelf));
        // Five starter parts plus the drawn one make six, and 1000 less 300 leaves 700.
        Assert.Equal(6, player.RobotParts.Count);
        Assert.Equal(700, player.currencyNutsAndBolts);
        GameServer.RobotPart drawn = player.RobotParts.Last();
        Assert.Equal((string)Server.State.Catalogue.PartById(drawn.RobotPartInfoID)["Name"], Label("lbl_part_title"));
        // A part the player had none of is marked NEW, with one pulse of the mark that then rests.
        Transform newMark = GameObject.Find("img_new_gacha_part").transform;
        Engine.Run(1.5f);
        Vector3 rest = newMark.localScale;
        Engine.Run(0.5f);
        // After 1.5 s the pulse is over, so the scale does not change in the next 0.5 s.
        Assert.Equal(rest, newMark.localScale);

        Assert.True(Engine.Tap("btn_skip"));
        Engine.Run(0.5f);
        Assert.True(Engine.Tap("btn_equip"));
        Assert.True(Engine.Tap("btn_continue"));
        // The drawn part must sit in one of the five slots of the server's first robot.
        Assert.True(Engine.RunUntil(() => { lock (Server.State) return player.RobotConfigurations[0] is var robot
            && new[] { robot.LegsGUID, robot.TorsoGUID, robot.ArmLeftGUID, robot.ArmRightGUID, robot.HeadGUID }.Contains(drawn.GUID); }));
    }

    [Fact]
    public void APremiumShipmentGoesThroughTheBankAndIsRefused()
    {
        GameServer.UserRecord player = NewUser("Ada");
        // The pool is set to premium before sign-in, so the client loads it that way.
        Server.State.Catalogue.Pool("2-PARTS")["Currency"] = "premium";
        SignIn(player);
        GachaViewController gacha = OpenGacha();

        Assert.True(Engine.Tap("btn_buy_gacha"));
        Engine.Run(0.4f);
        Assert.True(Engine.Tap("btn_popup_accept"));
        // One transaction is recorded, and the spinner being gone marks the end of the popup's
        // handling.
        Assert.True(Engine.RunUntil(() => Server.State.Transactions.Count == 1 && gacha.gachaPopup.spinner == null));
        Assert.False(Server.State.Transactions.Values.Single().Settled);
        // Neither side gains a part, and the reward screen never opens.
        Assert.Equal(5, player.RobotParts.Count);
        Assert.Equal(5, GameParameters.Instance.User.RobotParts.Count);
        Assert.False(gacha.gachaPopup.GachaReward.gameObject.activeSelf);
    }
}
