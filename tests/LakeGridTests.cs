/*
 * Drives the lake grid through the host's scripted commands (presses, drags, keys and waits) and
 * checks the live singletons reached through Globals and UIManager. Every test starts from Lake,
 * which loads a saved post-tutorial game, may switch lake, grants fish and opens the lake view.
 * Slots, FreeWater, Held and Clear then find tiles and act on them. The tests cover clearing land
 * and gold tiles, buying, placing, moving, salvaging, upgrading and rotating tools, deselecting,
 * and the lake button's notifications. Most of them end by asserting that Engine.Exceptions is
 * empty.
 */
using System.IO;
using System.Linq;
using ClickerFishing;
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using ClickerFishing.UI;
using Host;
using UnityEngine;
using Xunit;

// Issue 5: the lake grid's jobs, played through the host's commands in the lake view.
public class LakeGridTests
{
    /// <summary>
    /// These properties are expression-bodied, so each access reads the singletons again and always
    /// sees the instances of the game that is running now.
    /// </summary>
    static GameManager Fish => Globals.Instance.GameManager;
    static GridManager Grid => Globals.Instance.GridManager;
    static ContraptionViewPanel Panel => UIManager.Instance.contraptionPanel;

    // A saved game whose player finished the tutorial (its own path is far too long), on the given lake (reached with
    // the LeftAlt+digit keys), in the lake view, holding the given fish (given rather than earned).
    static Game Lake(int lake = 1, decimal fish = 0)
    {
        Game game = Start.Played();
        if (lake > 1)
        {
            // For lake 6 the command is "key LeftAlt+Alpha6". Lake 1 sends no key and stays on the
            // saved lake.
            game.Execute("key LeftAlt+Alpha" + lake);
            game.Execute("wait 8");
        }
        Fish.AddFish(fish);
        // The five-second wait lets the camera settle in the lake view; MainViewTests checks that
        // the camera is within 0.01 of its target after the same wait.
        game.Execute("press Main Camera/lakeButton");
        game.Execute("wait 5");
        return game;
    }

    /// <summary>
    /// Cast flattens the two-dimensional slots array in row-major order. That order fixes which
    /// tile is land[0], land[1] and so on in every test.
    /// </summary>
    static GridSlot[] Slots(params GridManager.SlotType[] types) => Grid.slots.Cast<GridSlot>().Where(s => types.Contains(s.type)).ToArray();
    /// <summary>
    /// The filter runs again on each call, so FreeWater()[0] moves on to the next empty tile once a
    /// tool is placed.
    /// </summary>
    static GridSlot[] FreeWater() => Slots(GridManager.SlotType.ShallowWater, GridManager.SlotType.DeepWater).Where(s => !s.hasContraption).ToArray();

    // The whole fish held.
    static decimal Held() => decimal.Floor(Fish.GetFishCollected());

    /// <summary>
    /// Clear selects the tile and presses buy without checking the result. On a gold tile the press
    /// starts its timer instead of turning it to water.
    /// </summary>
    static void Clear(Game game, GridSlot slot)
    {
        game.Execute("press " + slot.name);
        game.Execute("press landTileInfoWindow/purchaseButton");
    }

    [Fact]
    public void ClearingLandMakesWaterRaisesTheNextPriceAndNeedsTheFish()
    {
        // With 150 fish the first tile is free and the second costs 100, which leaves 50. The
        // third tile's price then rises to 400, out of reach.
        Game game = Lake(fish: 150);
        GridSlot[] land = Slots(GridManager.SlotType.Land);
        // The count is read before any purchase, so the first clear can be checked as a drop of
        // exactly one.
        int required = Grid.SlotsRequiredToMove;

        game.Execute("press " + land[0].name);
        Assert.Equal("Land", Panel.landTileInfoWindow.title.text);
        // The amount follows a '>' in the price text, so this suffix pins the price at zero.
        Assert.EndsWith(">0", Panel.landTileInfoWindow.price.text);
        game.Execute("press landTileInfoWindow/purchaseButton");
        Assert.Equal(GridManager.SlotType.ShallowWater, land[0].type);
        Assert.False(Panel.landTileInfoWindow.gameObject.activeSelf);
        Assert.Equal(100, Grid.NewWaterSlotPrice);
        Assert.Equal(required - 1, Grid.SlotsRequiredToMove);

        Clear(game, land[1]);
        Assert.Equal(GridManager.SlotType.ShallowWater, land[1].type);
        Assert.Equal(50, Held());
        Assert.Equal(400, Grid.NewWaterSlotPrice);

        // 50 fish do not buy a 400-fish tile: the button is not interactable and a press changes nothing.
        game.Execute("press " + land[2].name);
        Assert.False(Panel.landTileInfoWindow.purchaseButton.interactable);
        game.Execute("press landTileInfoWindow/purchaseButton");
        Assert.Equal(GridManager.SlotType.Land, land[2].type);
        Assert.Equal(50, Held());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AGoldTileClearsFreeWhenItsTimerEndsOrEarlyForGoldfish()
    {
        // Lake 6 has golden land, and 100000 fish keep price out of the way.
        Game game = Lake(6, 100000);
        GridSlot[] gold = Slots(GridManager.SlotType.GoldenLand);

        // Buying a gold tile only marks it to clear. It shows the tile's timer text and turns on
        // the main panel's golden land button.
        Clear(game, gold[0]);
        Assert.True(gold[0].SetToClear);
        Assert.True(gold[0].goldSlotTimerText.gameObject.activeSelf);
        Assert.True(UIManager.Instance.mainPanel.goldenLandButton.gameObject.activeSelf);
        // Eleven seconds are enough for the first gold tile's timer to finish, after which the
        // tile is ready to break.
        game.Execute("wait 11");
        Assert.True(gold[0].ReadyToBreak);
        decimal fish = Fish.GetFishCollected();
        game.Execute("press landTileInfoWindow/purchaseButton");
        Assert.Equal(GridManager.SlotType.ShallowWater, gold[0].type);
        Assert.True(gold[0].hasWhirlpool);
        // The check uses >= because the free clear must not take fish, while income may still
        // arrive during the press.
        Assert.True(Fish.GetFishCollected() >= fish);
        game.Execute("press " + gold[0].name);
        // A cleared gold tile becomes shallow water with a whirlpool, and its title changes to
        // match.
        Assert.Equal("Sparkling Shallow Water", Panel.landTileInfoWindow.title.text);

        // The second gold tile takes a minute; without goldfish a press opens the bowl, with them it clears at once,
        // ending its timer; neither raises the next price.
        Clear(game, gold[1]);
        // The price is read before the goldfish clear, so the later check shows that an early
        // clear leaves the next tile's price unchanged.
        decimal price = Grid.NewWaterSlotPrice;
        game.Execute("press landTileInfoWindow/purchaseButton");
        Assert.True(UIManager.Instance.hud.bowl.gameObject.activeSelf);
        game.Execute("key Escape");
        Fish.GoldFish = 5; // given rather than bought
        game.Execute("press landTileInfoWindow/purchaseButton");
        Assert.Equal(GridManager.SlotType.ShallowWater, gold[1].type);
        Assert.True(gold[1].hasWhirlpool);
        // Clearing early spends one goldfish, so the 5 given become 4.
        Assert.Equal(4, Fish.GoldFish);
        Assert.Equal(price, Grid.NewWaterSlotPrice);
        // Pausing after the early clear must not schedule the gold-ready notification, because no
        // gold timer is left running.
        game.Execute("pause");
        Assert.False(LocalNotification.Scheduled.ContainsKey((int)LocalNotifications.NotificationID.GoldTileReady));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThePauseNotificationGivesTheGoldTimeLeft()
    {
        Game game = Lake(6, 100000);
        GridSlot[] gold = Slots(GridManager.SlotType.GoldenLand);
        // The first gold tile is cleared fully here, so only the second tile's timer is running at
        // the pause.
        Clear(game, gold[0]);
        game.Execute("wait 11");
        game.Execute("press landTileInfoWindow/purchaseButton");

        Clear(game, gold[1]);
        game.Execute("wait 20");
        game.Execute("pause");
        // The second tile's one-minute timer, minus the 20 seconds waited, leaves about 40
        // seconds. The range 38 to 41 absorbs the time the other commands take.
        long delay = LocalNotification.Scheduled[(int)LocalNotifications.NotificationID.GoldTileReady].delay;
        Assert.InRange(delay, 38, 41);
    }

    [Fact]
    public void ADraggedItemBuysAndPlacesItsToolOnFreeWaterOnly()
    {
        // After the free first tile, 100 fish remain: two traps' worth, so a wrong charge would
        // show in Held.
        Game game = Lake(fish: 100);
        GridSlot[] land = Slots(GridManager.SlotType.Land);
        Clear(game, land[0]);

        // Land is not water, so the drop is refused with the error sound and no fish are spent.
        game.Execute("drag inventory/items[1] " + land[1].name);
        Assert.False(land[1].hasContraption);
        Assert.Equal("sfx_toolplaceerror", LastSound());
        Assert.Equal(100, Held());

        // On water the trap is bought for 50 and placed at level 1, adding 1 fish per second.
        game.Execute("drag inventory/items[1] " + land[0].name);
        Assert.IsType<FishTrap>(land[0].tool);
        Assert.Equal(50, Held());
        Assert.Equal(1, Fish.CombinedFishPerSecond);
        Assert.Equal("1", land[0].levelText.text);

        // A press on an inventory item, unlike a drag, opens its info panel and buys nothing.
        game.Execute("press inventory/items[1]");
        Assert.True(Panel.contraptionInfoPanel.gameObject.activeSelf);
        Assert.Equal("Fish Trap", Panel.contraptionInfoPanel.toolName.text);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADiscountedItemChargesThePriceItShows()
    {
        // The player holds exactly 45 fish, the discounted price. Held reaching 0 proves the
        // charge equals the shown price and not the trap's base 50.
        Game game = Lake(fish: 45);
        GridSlot land = Slots(GridManager.SlotType.Land)[0];
        Clear(game, land);
        for (int i = 0; i < 5; i++)
        {
            Globals.Instance.Player.PerkManager.GetPlayerPerkByType(PerkBase.PerkType.FishyDeals).Upgrade(false); // -10 %
        }
        // The item's shown price is refreshed after the perk upgrades, so the panel and the charge
        // can be compared.
        Game.Find("inventory/items[1]").GetComponent<InventoryItem>().UpdateInfo(); // the trap's 50 becomes 45

        game.Execute("drag inventory/items[1] " + land.name);
        Assert.IsType<FishTrap>(land.tool);
        Assert.Equal(0, Held());
        Assert.Empty(Engine.Exceptions);
    }

    // The clip of the pooled sound source that started last.
    static string LastSound() => Object.FindObjectsOfType<AudioSourceHelper>().Select(h => h.GetComponent<AudioSource>()).Where(a => a.isPlaying).Last().clip.name;

    [Fact]
    public void AContraptionBoostsItsNeighboursAndAVacuumTurns()
    {
        // Six land tiles are cleared on lake 6 to make room for four tools with one on a chosen
        // neighbour.
        Game game = Lake(6, 1000000);
        foreach (GridSlot land in Slots(GridManager.SlotType.Land).Take(6))
        {
            Clear(game, land);
        }
        // A vacuum with a hook above it (+1 level), a humidifier (+1 on every tile) and an amplifier.
        GridSlot vacuum = FreeWater().First(s => s.yIndex > 0 && Grid.slots[s.xIndex, s.yIndex - 1].type == GridManager.SlotType.ShallowWater);
        GridSlot hook = Grid.slots[vacuum.xIndex, vacuum.yIndex - 1];
        game.Execute("drag inventory/items[0] " + hook.name);
        game.Execute("drag inventory/items[3] " + vacuum.name);
        // The hook's active level is its own 1 plus the vacuum's boost.
        Assert.Equal(2, hook.tool.ActiveLevel);
        game.Execute("drag inventory/items[5] " + FreeWater()[0].name);
        // The humidifier raises the hook by 1 more, to 3.
        Assert.Equal(3, hook.tool.ActiveLevel);
        game.Execute("drag inventory/items[4] " + FreeWater()[0].name);
        Assert.Equal(4, Globals.Instance.Player.ContraptionManager.playerTools.Count);

        game.Execute("press " + vacuum.name);
        Assert.True(Panel.contraptionUpgradePanel.rotateButton.gameObject.activeSelf);
        // The level and the vacuum's boost are read before rotating, so the drop can be checked as
        // the exact boost.
        int level = hook.tool.ActiveLevel, boost = ((FishVacuum)vacuum.tool).CurrentLevelBoost;
        game.Execute("press rotateButton");
        Assert.Equal(ContraptionBase.Direction.Right, ((FishVacuum)vacuum.tool).direction);
        // Turned Right, the vacuum no longer faces the hook, so the hook loses the vacuum's boost.
        Assert.Equal(level - boost, hook.tool.ActiveLevel);
        // The saved lake data records the new direction as well, so the rotation outlasts a
        // reload.
        Assert.Equal(ContraptionBase.Direction.Right, Global.Instance.CurrentGameData.lakeData.gridSlotDatas.First(d => d.xIndex == vacuum.xIndex && d.yIndex == vacuum.yIndex).toolData.direction);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnItemDroppedOnAToolSalvagesItForHalfItsLastCost()
    {
        Game game = Lake(fish: 160);
        GridSlot tile = Slots(GridManager.SlotType.Land)[0];
        Clear(game, tile);
        // The hook costs 10, which leaves 150.
        game.Execute("drag inventory/items[0] " + tile.name);
        Assert.Equal(150, Held());

        game.Execute("drag inventory/items[1] " + tile.name);
        Assert.True(Panel.salvagePanel.gameObject.activeSelf);
        // The refund offered is 5, half of the hook's 10.
        Assert.EndsWith(">5", Panel.salvagePanel.refundText.text);
        game.Execute("press OnSalvagePressed");
        Assert.IsType<FishTrap>(tile.tool);
        // The salvaged hook is gone, so only the trap remains in the player's tools.
        Assert.Single(Globals.Instance.Player.ContraptionManager.playerTools);
        Assert.InRange(Held(), 105, 106); // 150 + 5 - 50, and the trap's first second may have paid

        Assert.False(Panel.salvagePanel.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADraggedToolMovesToFreeWaterOrSwapsWithAnother()
    {
        // Clearing three tiles costs 0 + 100 + 400, which leaves 100. The hook (10) and the trap
        // (50) then leave 40.
        Game game = Lake(fish: 600);
        GridSlot[] tiles = Slots(GridManager.SlotType.Land).Take(3).ToArray();
        foreach (GridSlot tile in tiles)
        {
            Clear(game, tile);
        }
        game.Execute("drag inventory/items[0] " + tiles[0].name);
        game.Execute("drag inventory/items[1] " + tiles[1].name);

        // A placed tool dragged to free water moves there, and its Slot now points at the new
        // tile.
        game.Execute("drag " + tiles[0].name + " " + tiles[2].name);
        Assert.False(tiles[0].hasContraption);
        Assert.IsType<FishHook>(tiles[2].tool);
        Assert.Same(tiles[2], tiles[2].tool.Slot);

        // Dragged onto an occupied tile, the two tools swap places.
        game.Execute("drag " + tiles[2].name + " " + tiles[1].name);
        Assert.IsType<FishHook>(tiles[1].tool);
        Assert.IsType<FishTrap>(tiles[2].tool);
        // Moving and swapping keep the rates: the hook still gives 2 fish per tap and the trap 1
        // fish per second.
        Assert.Equal(2, Fish.FishPerTap);
        Assert.Equal(1, Fish.CombinedFishPerSecond);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASelectedToolUpgradesByOneFiveTenOrMax()
    {
        Game game = Lake(fish: 100000);
        GridSlot tile = Slots(GridManager.SlotType.Land)[0];
        Clear(game, tile);
        game.Execute("drag inventory/items[0] " + tile.name);
        game.Execute("press " + tile.name);
        ContraptionUpgradePanel upgrade = Panel.contraptionUpgradePanel;
        Assert.True(upgrade.gameObject.activeSelf);
        Assert.Equal("Fish Hook Lv. 1", upgrade.contraptionName.text);
        Assert.False(upgrade.rotateButton.gameObject.activeSelf);
        // The one-level cost is read before buying, so the charge can be checked exactly.
        decimal fish = Fish.GetFishCollected(), cost = tile.tool.GetUpgradeCost(1);

        game.Execute("press purchaseButton");
        Assert.Equal(2, tile.tool.CurrentLevel);
        Assert.Equal(fish - cost, Fish.GetFishCollected());
        Assert.Equal(3, Fish.FishPerTap);
        Assert.Equal("Fish Hook Lv. 2", upgrade.contraptionName.text);

        // Each press of the multiplier button steps 1 to 5x, 10x, then MAX. Level 2 plus 5 gives
        // 7, and 7 plus 10 gives 17.
        foreach ((string mode, int level) in new[] { ("5x", 7), ("10x", 17) })
        {
            game.Execute("press PurchaseMultiplierClicked");
            Assert.Equal(mode, upgrade.purchaseMultiplierText.text);
            game.Execute("press purchaseButton");
            Assert.Equal(level, tile.tool.CurrentLevel);
        }
        // By level 17 the hook shows a tier multiplier of x2.
        Assert.Equal("x2", upgrade.currentTierMultiplierText.text);

        game.Execute("press PurchaseMultiplierClicked");
        Assert.Equal("MAX", upgrade.purchaseMultiplierText.text);
        // MAX buys levels until the next single level costs more than the fish held, and then the
        // button is disabled.
        game.Execute("press purchaseButton");
        Assert.True(tile.tool.CurrentLevel > 17);
        Assert.True(Fish.GetFishCollected() < tile.tool.GetUpgradeCost(1));
        Assert.False(upgrade.purchaseButton.interactable);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TappingEmptyLakeDeselectsTheTileAndSaysSo()
    {
        Game game = Lake();
        GridSlot tile = Slots(GridManager.SlotType.Land)[0];
        int deselected = 0;
        // The counter shows that the deselect event fires exactly once for one tap on empty lake.
        Globals.Instance.InputManager.TileDeselectedEvent += () => deselected++;
        game.Execute("press " + tile.name);
        Assert.Same(tile, Grid.SelectedSlot);

        game.Execute("press lakeTap");
        Assert.Equal(1, deselected);
        Assert.Null(Grid.SelectedSlot);
        Assert.False(Panel.landTileInfoWindow.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLakeButtonPulsesWhileATileOrAnUpgradeIsAffordable()
    {
        Game game = Lake();
        LakeActionChecker checker = Object.FindObjectOfType<LakeActionChecker>();
        game.Execute("wait 2.5");
        // Lake() grants no fish, so only a free tile can turn the notification on at this point.
        Assert.True(checker.notification.gameObject.activeSelf); // the first tile is free
        Assert.False(checker.upgradeNotification.gameObject.activeSelf);

        // Ten fish pay for the hook. Once it is placed nothing is left, so neither the 100-fish
        // tile nor an upgrade is affordable.
        Fish.AddFish(10);
        game.Execute("wait 0.5");
        GridSlot tile = Slots(GridManager.SlotType.Land)[0];
        Clear(game, tile);
        game.Execute("drag inventory/items[0] " + tile.name);
        game.Execute("wait 2.5");
        Assert.False(checker.notification.gameObject.activeSelf);
        Assert.False(checker.upgradeNotification.gameObject.activeSelf);

        // Adding 100 fish pays for the next tile and a hook upgrade, so both notifications come
        // on.
        Fish.AddFish(100);
        game.Execute("wait 2.5");
        Assert.True(checker.notification.gameObject.activeSelf);
        Assert.True(checker.upgradeNotification.gameObject.activeSelf);
    }
}
