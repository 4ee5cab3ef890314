/*
 * Plays perk purchases and levels, lake moves by button, world map and key, retirement and
 * investing through the Host harness, and asserts on the resulting game state and UI text. The
 * static helpers read the live singletons under Globals, and each test starts its own game, so
 * fish, grid and perk state always belong to the current game. GiveFish, ClearTile and
 * ClearTileWithWaterBefore replace long play by writing that state directly, then let frames run
 * so the UI catches up before the next press. Most tests end by asserting that the engine recorded
 * no exceptions, so an error during any press or wait also fails them.
 */
using System.Linq;
using ClickerFishing;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using Host;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;
using PerkType = ClickerFishing.PerkBase.PerkType;

// Issue 6: perks, moving lakes, the world map, ascension and investing, played through the host.
public class ProgressTests
{
    static GameManager Gm => Globals.Instance.GameManager;
    static GridManager Grid => Globals.Instance.GridManager;
    /// <summary>
    /// Rounded to a whole number so fractions gained between frames, from taps or autorods, do not
    /// break exact comparisons such as 150m.
    /// </summary>
    static decimal Fish => decimal.Round(Gm.GetFishCollected());
    /// <summary>
    /// Looked up on each call, so it always returns the perk of whichever game is current.
    /// </summary>
    static PerkBase Perk(PerkType type) => Globals.Instance.Player.PerkManager.GetPlayerPerkByType(type);

    // Fish given at once stand for many taps.
    static void GiveFish(Game game, decimal fish)
    {
        Gm.AddFish(fish);
        // One second of frames lets the fish count and the perk buttons' affordability refresh
        // before the next press reads them.
        game.Execute("wait 1");
    }

    static Game PerkView()
    {
        Game game = Start.NewGame();
        game.Execute("press Main Camera/perkButton");
        // Six seconds let the perk view finish opening, so its buttons can then be found by path.
        game.Execute("wait 6");
        return game;
    }

    // A land tile cleared by the grid's own purchase (the lake view's job), its price given as fish.
    static void ClearTile()
    {
        // First throws when no land tile is left, so a lake can only be cleared as many times as
        // it has land.
        GridSlot land = Grid.slots.Cast<GridSlot>().First(s => s.type == GridManager.SlotType.Land);
        // Exactly the tile's price is added, so the purchase leaves the fish count where it was;
        // the second of frames lets the grid see the fish first.
        Gm.AddFish(Grid.NewWaterSlotPrice);
        Engine.Run(1);
        Grid.PurchaseNewWaterSlot(land);
    }

    // The lake's water count before the tile set directly, as on a later lake.
    static void ClearTileWithWaterBefore(int water)
    {
        // The purchase then raises this count by one: 0 gives one tile, which unlocks the worms,
        // and 26 gives 27 for the low-risk finvesting perk at button 21.
        Grid.waterSlots = water;
        ClearTile();
    }

    [Fact]
    public void BuyingTheAutorodPaysRaisesLevelAndPriceAndStartsAutomaticTaps()
    {
        Game game = PerkView();
        GiveFish(game, 200);

        game.Execute("press upgradeButtons[0]/_purchaseButton");

        Assert.Equal(1, Perk(PerkType.Autorod).CurrentLevel);
        // 200 given and 150 left means the first level cost 50; the price text then ends with the
        // next level's 75.
        Assert.Equal(150m, Fish);
        Assert.EndsWith(">75", Start.Text("upgradeButtons[0]/priceText"));
        Assert.EndsWith(">1", Start.Text("upgradeButtons[0]/levelText"));
        Assert.Single(Globals.Instance.Player.Autorods);
        game.Execute("wait 10");
        // Ten seconds of automatic taps must add at least one fish above the 150 left.
        Assert.True(Fish >= 151m);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APerkStopsAtLevelTwentyAndHidesItsPurchaseButton()
    {
        Game game = PerkView();
        GiveFish(game, 1000000);

        for (int i = 0; i < 20; i++)
        {
            game.Execute("press upgradeButtons[0]/_purchaseButton");
        }
        decimal fish = Gm.GetFishCollected();
        // The button is hidden at the cap, so a twenty-first upgrade is called directly; it must
        // be refused, leaving the level at 20 and the fish equal to the count read just before.
        Globals.Instance.Player.PerkManager.UpgradePerk(Perk(PerkType.Autorod));

        Assert.Equal(20, Perk(PerkType.Autorod).CurrentLevel);
        Assert.Equal(fish, Gm.GetFishCollected());
        Assert.False(UIManager.Instance.upgradePanel.upgradeButtons[0]._purchaseButton.gameObject.activeSelf);
        Assert.EndsWith(">MAX", Start.Text("upgradeButtons[0]/levelText"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALockedPerkUnlocksWhenTheLakeHasItsWaterTilesAndThenSells()
    {
        Game game = PerkView();
        var worms = UIManager.Instance.upgradePanel.upgradeButtons[1];
        Assert.True(worms.Locked);
        Assert.True(worms.perkLockedOverlay.activeSelf);

        // One cleared tile unlocks the worms, and 150 is exactly their first level's price, so
        // Fish ends at 0.
        ClearTileWithWaterBefore(0);
        GiveFish(game, 150);
        game.Execute("press upgradeButtons[1]/_purchaseButton");

        Assert.False(worms.Locked);
        Assert.False(worms.perkLockedOverlay.activeSelf);
        Assert.False(worms.unlockButton.gameObject.activeInHierarchy); // under the hidden overlay: no press for a free level
        Assert.Equal(1, Perk(PerkType.WigglierWorms).CurrentLevel);
        // 1.25 is the worms' effect at their first level.
        Assert.Equal(1.25f, Perk(PerkType.WigglierWorms).GetEffect());
        Assert.Equal(0m, Fish);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PerksAreOnOfferWhileAnyOneIsAffordable()
    {
        Game game = PerkView();
        for (int i = 0; i < 3; i++)
        {
            Perk(PerkType.Autorod).Upgrade(false); // the first perk, now dearer than the worms
        }
        ClearTileWithWaterBefore(0); // unlocks the worms
        GiveFish(game, 150); // the worms' price

        // Autorod now costs more than the fish held, so the offer check can be true only because
        // the worms are affordable.
        Assert.True(Perk(PerkType.Autorod).CurrentCost > Gm.GetFishCollected());
        Assert.True(UIManager.Instance.upgradePanel.CheckIfPerksAvailable());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void UnlockingEarlyCostsFiveGoldFishATileElseOpensTheBowlOrTheShop()
    {
        Game game = PerkView();
        // The text asks for 3 tiles; at five gold fish a tile the early unlock costs 15.
        Assert.Equal("Clear 3 more water tiles to unlock", Start.Text("upgradeButtons[2]/perkLockedOverlay/unlockRequirementText"));

        // With no gold fish the first press opens the bowl, which still has gold fish to sell;
        // emptying the bowl makes the next press open the shop instead, and the perk stays locked.
        game.Execute("press upgradeButtons[2]/perkLockedOverlay/unlockButton");
        Assert.True(UIManager.Instance.hud.bowl.gameObject.activeSelf); // the bowl holds 22 gold fish
        Shop.GoldFishInBowl = 0;
        game.Execute("press upgradeButtons[2]/perkLockedOverlay/unlockButton");
        Assert.True(UIManager.Instance.shopPopup.gameObject.activeSelf);
        Assert.True(UIManager.Instance.upgradePanel.upgradeButtons[2].Locked);

        Gm.GoldFish = 20; // gold fish bought
        game.Execute("press upgradeButtons[2]/perkLockedOverlay/unlockButton");

        // 20 less 15 for the three missing tiles leaves 5, and the unlock also grants the perk's
        // first level.
        Assert.Equal(5, Gm.GoldFish);
        Assert.False(UIManager.Instance.upgradePanel.upgradeButtons[2].Locked);
        Assert.Equal(1, Perk(PerkType.RainHat).CurrentLevel);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFinvestingPerkUnlocksItsTrackAndTheInvestingButton()
    {
        Game game = PerkView();
        Assert.False(UIManager.Instance.mainPanel.investingButton.gameObject.activeSelf);
        ClearTileWithWaterBefore(26);
        // Upgrades refused for want of fish unlock no track.
        foreach (PerkType type in new[] { PerkType.LowRiskFinvesting, PerkType.MediumRiskFinvesting, PerkType.HighRiskFinvesting })
        {
            // No fish have been given yet, so each of the three upgrades is refused.
            Globals.Instance.Player.PerkManager.UpgradePerk(Perk(type));
        }
        // Both the live flags on Investing and the saved investingData are checked, so a refused
        // upgrade must change neither.
        var saved = Global.Instance.CurrentGameData.investingData;
        Assert.False(Investing.lowRiskUnlocked || Investing.mediumRiskUnlocked || Investing.highRiskUnlocked);
        Assert.False(saved.lowRiskTrackUnlocked || saved.mediumRiskTrackUnlocked || saved.highRiskTrackUnlocked);
        // Exactly the price of the low-risk perk's first level.
        GiveFish(game, Perk(PerkType.LowRiskFinvesting).CurrentCost);

        game.Execute("press upgradeButtons[21]/_purchaseButton");

        Assert.Equal(1, Perk(PerkType.LowRiskFinvesting).CurrentLevel);
        Assert.True(Globals.Instance.Player.Investing.lowRiskUnlocked);
        Assert.False(Globals.Instance.Player.Investing.mediumRiskUnlocked);
        // The investing button appears once the first track is unlocked.
        Assert.True(UIManager.Instance.mainPanel.investingButton.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CompletionistAndFishGauntletScaleByMaxedPerksAndToolTypesAndARefusalChangesNothing()
    {
        // A fresh temporary folder keeps this game's save apart from every other test's.
        string data = System.IO.Directory.CreateTempSubdirectory().FullName;
        Game game = Start.Played(data: data);
        GiveFish(game, Perk(PerkType.Completionist).CurrentCost);
        Globals.Instance.Player.PerkManager.UpgradePerk(Perk(PerkType.Completionist));
        // Quitting saves Completionist's first level, which the reload must bring back.
        game.Execute("quit");

        // Reloaded with no perk maxed, Completionist adds nothing.
        game = Start.NewGame(data);
        PerkManager perks = Globals.Instance.Player.PerkManager;
        Assert.Equal(1, Perk(PerkType.Completionist).CurrentLevel);
        Assert.Equal(0f, Perk(PerkType.Completionist).GetEffect());

        // Two maxed perks double its level's 5 %; a hook and a trap double the gauntlet's level's 2 %.
        foreach (PerkType type in new[] { PerkType.HopelessChromantic, PerkType.Lucky })
        {
            // Nineteen levels raised directly, then one bought through the manager, bring each
            // perk to the cap of twenty.
            for (int i = 0; i < 19; i++) Perk(type).Upgrade(false);
            GiveFish(game, Perk(type).CurrentCost);
            perks.UpgradePerk(Perk(type));
        }
        ClearTile();
        ClearTile();
        // Two cleared tiles give the hook and the trap a water tile each; the 60 fish are given
        // before the lake view opens.
        GiveFish(game, 60);
        game.Execute("press Main Camera/lakeButton");
        game.Execute("wait 5");
        // The shallow-water tiles are the ones just cleared.
        GridSlot[] water = Grid.slots.Cast<GridSlot>().Where(s => s.type == GridManager.SlotType.ShallowWater).ToArray();
        game.Execute("drag inventory/items[0] " + water[0].name);
        game.Execute("drag inventory/items[1] " + water[1].name);
        // The gauntlet's first level, raised directly.
        Perk(PerkType.FishGauntlet).Upgrade(false);

        // Without the fish, upgrades change neither effect, and Fishpocalypse's first level starts nothing.
        perks.UpgradePerk(Perk(PerkType.Completionist));
        perks.UpgradePerk(Perk(PerkType.FishGauntlet));
        perks.UpgradePerk(Perk(PerkType.Fishpocalypse));
        // Four decimal places of tolerance absorb float rounding in the products behind 0.1 and
        // 0.04.
        Assert.Equal(0.1f, Perk(PerkType.Completionist).GetEffect(), 4);
        Assert.Equal(0.04f, Perk(PerkType.FishGauntlet).GetEffect(), 4);
        Assert.Equal(0, Perk(PerkType.Fishpocalypse).CurrentLevel);
        // Game.Find throws ArgumentException when no object has that name, so the event's
        // background was never created.
        Assert.Throws<System.ArgumentException>(() => Game.Find("fishpocalypseBackground")); // not shown
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AMultiplierPerkRaisesTheFishPerTap()
    {
        Game game = PerkView();
        // 31 before the cleared tile gives 32, the count asked for by the perk at button 31.
        ClearTileWithWaterBefore(31);
        GiveFish(game, Perk(PerkType.TouchTapping).CurrentCost);

        game.Execute("press upgradeButtons[31]/_purchaseButton");
        game.Execute("wait 1");

        Assert.Equal(1, Perk(PerkType.TouchTapping).CurrentLevel);
        // Rounded to three places so float-derived fractions compare as 1.1.
        Assert.Equal(1.1m, decimal.Round(Gm.FishPerTap, 3));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLakeButtonMovesToTheNextLakeOnlyWhenNoTileIsRequired()
    {
        Game game = Start.NewGame();
        GiveFish(game, 500);
        game.Execute("press mainPanel/lakeButton");
        // With no tile cleared, the confirmation opens under its locked overlay.
        Assert.True(UIManager.Instance.hud.lakeConfirmation.lockedOverlay.gameObject.activeSelf);
        Assert.Equal("x1", Start.Text("multiplierTextClosed"));
        game.Execute("press lakeConfirmationPopup/moveButton");
        game.Execute("wait 2");
        // A move pressed while locked leaves the game on lake 1.
        Assert.Equal(1, Grid.currentLake);
        game.Execute("press lakeConfirmationPopup/Close");

        // Four tiles meet the first lake's requirement.
        for (int i = 0; i < 4; i++)
        {
            ClearTile();
        }
        game.Execute("press mainPanel/lakeButton");
        Assert.False(UIManager.Instance.hud.lakeConfirmation.lockedOverlay.gameObject.activeSelf);
        game.Execute("press lakeConfirmationPopup/moveButton");
        game.Execute("wait 5");

        Assert.Equal(2, Grid.currentLake);
        Assert.Equal(2, Global.Instance.CurrentGameData.lake);
        // The move resets the fish and the water count; lake 2 asks for 8 tiles and gives a 0.5
        // lake multiplier.
        Assert.Equal(0m, Fish);
        Assert.Equal(8, Grid.SlotsRequiredToMove);
        Assert.Equal(0, Grid.waterSlots);
        Assert.Equal(0.5f, Gm.LakeMultiplier);
        Assert.Equal("Pine Lake", Object.FindObjectOfType<LakeIntroduction>().title.text);
        // Eight more seconds let the lake introduction end before the per-second multiplier text
        // is read.
        game.Execute("wait 8");
        Assert.Equal("x1.5", Start.Text("fishPerSecMultiplierText"));
        Assert.Empty(Engine.Exceptions);
    }

    // World map: lake button, then the lake's popup move button, then the confirmation.
    static void MapMove(Game game, int lake)
    {
        game.Execute("press worldMapButton");
        // levelButtons is zero-based, so lake n is button n − 1.
        game.Execute("press levelButtons[" + (lake - 1) + "]");
        game.Execute("press moveButton");
        game.Execute("press _confirmationPopup");
        game.Execute("wait 5");
    }

    [Fact]
    public void TheWorldMapMovesToTheNextLakeAndBackKeepingMemoryLanesShare()
    {
        Game game = Start.NewGame();
        Grid.SlotsRequiredToMove = 0; // every land tile cleared (the lake view's job)
        game.Execute("press worldMapButton");
        // Button 2 is lake 3.
        game.Execute("press levelButtons[2]");
        Assert.Throws<System.ArgumentException>(() => Game.Find("moveButton")); // lake 3 is two lakes on
        game.Execute("press worldMap/Close");

        MapMove(game, 2);
        Assert.Equal(2, Grid.currentLake);
        Assert.Equal(2, Globals.Instance.LevelManager.currentLevel);

        Perk(PerkType.MemoryLane).Upgrade(false); // a level bought on a later lake
        GiveFish(game, 1000);
        MapMove(game, 1);

        Assert.Equal(1, Grid.currentLake);
        // 1000 fish and one Memory Lane level leave 50 after moving back, a 5 % share.
        Assert.Equal(50m, Fish);
        // Moving back does not lower the highest lake reached.
        Assert.Equal(2, Global.Instance.CurrentGameData.lakeData.highestLakeReached);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LeftAltAndADigitJumpToThatLake()
    {
        Game game = Start.NewGame();

        // LeftAlt with a digit jumps straight to that lake, skipping lake 2's tile requirement.
        game.Execute("key LeftAlt+Alpha3");
        game.Execute("wait 2");

        Assert.Equal(3, Grid.currentLake);
        // Lake 3 asks for 12 tiles, up from 8 on lake 2.
        Assert.Equal(12, Grid.SlotsRequiredToMove);
        Assert.Empty(Engine.Exceptions);
    }

    static void Retire(Game game)
    {
        // Ascension panel, retire, confirmation, then four seconds for the retirement to play out.
        game.Execute("press ascensionButton");
        game.Execute("press retireButton");
        game.Execute("press confirmationPopup");
        game.Execute("wait 4");
    }

    [Fact]
    public void RetiringBelowTheLakeRequirementIsLocked()
    {
        Game game = Start.NewGame();
        GiveFish(game, 100);

        game.Execute("press ascensionButton");
        Assert.True(UIManager.Instance.hud.ascension.lockedOverlay.gameObject.activeSelf);
        Assert.Equal("Reach Lake 5 to unlock Retirement.", Start.Text("requirementText"));
        // The same presses as Retire, made while locked, must change neither the ascension count
        // nor the 100 fish.
        game.Execute("press retireButton");
        game.Execute("press confirmationPopup");
        game.Execute("wait 4");

        Assert.Equal(0, Global.Instance.CurrentGameData.ascensions);
        Assert.Equal(100m, Fish);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void RetiringAtLakeFiveResetsTheRunForAHigherSavedMultiplier()
    {
        Game game = PerkView();
        GiveFish(game, 100);
        // 100 fish buy Autorod's first level, giving the reset a level and an autorod to clear.
        game.Execute("press upgradeButtons[0]/_purchaseButton");
        game.Execute("press Main Camera/mainButton");
        // Back to the main view, then a jump to lake 5, the retirement requirement.
        game.Execute("key LeftAlt+Alpha5");
        game.Execute("wait 6");
        Gm.HighestWaterCount = 20; // twenty water tiles cleared on one lake (the lake view's job)
        GiveFish(game, 1000);
        // The shirt colour is read before, so the retirement's change to it can be checked.
        Color shirt = Globals.Instance.Player.shirtSprite.color;

        Retire(game);

        Assert.Equal(1, Grid.currentLake);
        Assert.Equal(0, Perk(PerkType.Autorod).CurrentLevel);
        Assert.Empty(Globals.Instance.Player.Autorods);
        Assert.Equal(0m, Fish);
        Assert.Equal(1, Global.Instance.CurrentGameData.ascensions);
        Assert.Equal(0, Global.Instance.CurrentGameData.lakeData.highestWaterSlotCount); // the next retirement counts its own tiles
        Assert.Equal(1f, Global.Instance.CurrentGameData.ascensionMultiplier); // lake 5 x 20 tiles / 100
        Assert.Equal(1f, Gm.AscensionMultiplier);
        Assert.NotEqual(shirt, Globals.Instance.Player.shirtSprite.color);
        // IsAscending being false after the four-second wait shows the retirement finished.
        Assert.False(Globals.Instance.Ascension.IsAscending);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// Read live, so it always follows the current game's player.
    /// </summary>
    static Investing Investing => Globals.Instance.Player.Investing;

    [Fact]
    public void InvestingStakesAThirdPerTrackMovesEachCycleAndWithdrawsTheValue()
    {
        Game game = Start.NewGame();
        Perk(PerkType.LowRiskFinvesting).Upgrade(false); // the perk's first level (the perk job)
        GiveFish(game, 60);
        game.Execute("press investingButton");
        game.Execute("press deposit");
        Assert.False(Investing.Invested); // under 100 fish
        Assert.Equal(60m, Fish);

        // 240 more make 300, enough for a stake.
        GiveFish(game, 240);
        ((RectTransform)Game.Find("baseTransform").transform).sizeDelta = new Vector2(300, 200); // the graph's size
        // Of the 300 fish the deposit takes 100, shown as the low-risk track's value, and leaves
        // 200; the button then reads Withdraw.
        game.Execute("press deposit");
        Assert.True(Investing.Invested);
        Assert.Equal(200m, Fish);
        Assert.Equal("100", Start.Text("lowRiskValueText"));
        Assert.Equal("Withdraw", Start.Text("deposit"));
        var line = UIManager.Instance.investingPanel.InvestingGraph.lowTrackLine;
        // The point count before the wait, to show that the graph grows.
        int points = line.positionCount;

        game.Execute("wait 600"); // ten cycles
        Assert.NotEqual(100m, Investing.lowRiskTrack.GetCurrentValue());
        Assert.NotEqual("+0.00%", Start.Text("lowRiskChangeText"));
        Assert.True(line.positionCount > points);
        // The level's limit, a 2 % change, would reach the graph's top: the last change is drawn at its share of it.
        Assert.Equal(Investing.lowRiskTrack.GetCurrentChange() / 2 * 200, line.GetPosition(line.positionCount - 1).y, 3);
        // The total value just before withdrawing, to compare with the fish paid back.
        decimal value = Investing.GetTotalValue();

        game.Execute("press deposit");
        game.Execute("wait 1");
        Assert.False(Investing.Invested);
        Assert.Null(Investing.lowRiskTrack);
        // The 200 kept plus the track's value, rounded as Fish rounds.
        Assert.Equal(decimal.Round(200m + value), Fish);
        // Withdrawing clears the graph line.
        Assert.Equal(0, line.positionCount);
        // The withdraw button withdraws too, and the other button deposits again.
        game.Execute("press deposit");
        game.Execute("press withdraw");
        Assert.False(Investing.Invested);
        Assert.Equal("Deposit", Start.Text("deposit"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterAReloadTheTracksWalkOnFromWhereTheyStood()
    {
        string data = System.IO.Directory.CreateTempSubdirectory().FullName;
        Game game = Start.NewGame(data);
        Perk(PerkType.LowRiskFinvesting).Upgrade(false);
        GiveFish(game, 300);
        game.Execute("press investingButton");
        game.Execute("press deposit");
        // The 100 staked of the 300 is saved by the quit.
        game.Execute("quit");

        // A new stake walks on from no change.
        game = Start.NewGame(data);
        // Sixty seconds is one cycle; a change above −1.5 % shows the reloaded walk started near
        // zero.
        game.Execute("wait 60");
        Assert.True(Investing.lowRiskTrack.GetCurrentChange() > -1.5f, Investing.lowRiskTrack.GetCurrentChange().ToString());
        // The walk at its top (+2 %, the level-1 limit), as many cycles may leave it.
        Global.Instance.CurrentGameData.investingData.lowRiskCurrentMultiplier = 1.02f;
        // 102 is the 2 % on a 100 stake.
        Global.Instance.CurrentGameData.investingData.lowRiskCurrentValue = 102m;
        game.Execute("quit");

        game = Start.NewGame(data);
        // The reload restores the saved value rather than restarting at 100.
        Assert.Equal(102m, Investing.lowRiskTrack.GetCurrentValue());
        game.Execute("wait 60");

        // One cycle later the change is still above 1.3 %, so the walk went on from near +2 %
        // rather than from zero.
        Assert.True(Investing.lowRiskTrack.GetCurrentChange() > 1.3f, Investing.lowRiskTrack.GetCurrentChange().ToString());
        Assert.Empty(Engine.Exceptions);
    }
}
