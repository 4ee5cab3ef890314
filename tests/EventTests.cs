/*
 * Runs the game through text commands (wait, tap, press by object path, key, quit) and checks its
 * event systems: tap events, bosses, rain, timed boosts, chests and rare fish with their
 * galleries. All tests but one start from Played, which writes a past-the-tutorial state into a
 * fresh save folder and restarts from it, and the static properties read the current game's
 * managers through Globals and Global at each use, so they follow each restart. Where a random
 * roll would decide the outcome, a test sets the chance to 1, accepts either result, or places the
 * chest itself. Most tests end by asserting that Engine.Exceptions is empty, so an error thrown
 * inside the game fails the test even when the checked values are right.
 */
using System;
using System.IO;
using System.Linq;
using ClickerFishing;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using ClickerFishing.Systems.SaveLoad;
using ClickerFishing.Tutorial;
using ClickerFishing.UI;
using Host;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using TapType = ClickerFishing.EventManager.TappingEventType;

// Issue 7: tap events (big fish, rainbow, rhythm), bosses, rain, boosts, chests, rare fish and the galleries.
public class EventTests
{
    /// <summary>
    /// Game as a type is the session Start.NewGame returns; as a value it is this GameManager.
    /// </summary>
    static EventManager Events => Globals.Instance.EventManager;
    static GameManager Game => Globals.Instance.GameManager;
    static EventData Saved => Global.Instance.CurrentGameData.eventData;

    // A player past the tutorial (set in the save: playing it through is the tutorial's job), started again.
    // bossTimer: the boss countdown left in the save.
    static Game Played(string data = null, float bossTimer = 1800)
    {
        // A fresh temporary folder per call keeps saves apart; a caller passing its own folder can
        // restart from it later.
        data ??= Directory.CreateTempSubdirectory().FullName;
        Game first = Start.NewGame(data);
        // Set in the running game before the quit, so the second NewGame starts past the tutorial
        // with this boss countdown.
        Global.Instance.CurrentGameData.tutorialState = TutorialManager.TutorialStateType.Finished;
        Global.Instance.CurrentGameData.termsAccepted = true;
        Saved.bossEventTimer = bossTimer;
        first.Execute("quit");
        return Start.NewGame(data);
    }

    [Fact]
    public void TheTapEventCountdownReadiesTheButtonAndPressingItLaunchesTheEventAndALongerCountdown()
    {
        Game game = Played();
        TappingEventsPanel panel = UIManager.Instance.hud.tappingEvents;
        Assert.False(Events.TappingEventReady);
        Assert.False(panel.launchEventButton.interactable);

        // The first countdown is 300 s; once it runs out the button unlocks and the next type,
        // random between two, has been picked.
        game.Execute("wait 300");

        Assert.True(Events.TappingEventReady);
        Assert.True(panel.launchEventButton.interactable);
        TapType next = Saved.nextEventType;
        Assert.Contains(next, new[] { TapType.BigFish, TapType.Rainbow });
        game.Execute("press tapEventButton");
        Assert.False(Events.TappingEventReady);
        Assert.True(next == TapType.Rainbow ? Events.RainbowEventActive() : Events.BigFishEventActive());
        Assert.False(panel.launchEventButton.interactable);
        // Each launch of the day makes the next wait one base longer.
        float wait = Events.EventTimers.CurrentTimeUntilTapEvent;
        // Waiting out exactly the current countdown lets the second press launch again; a wait of
        // w then becomes w + 300, so 600 would become 900.
        game.Execute("wait " + wait);
        game.Execute("press tapEventButton");
        Assert.Equal(wait + 300, Events.EventTimers.CurrentTimeUntilTapEvent);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DuringTheTutorialTheTapEventIsARainbow()
    {
        // No Played here, so the game is still in its tutorial, which makes the tap event a
        // rainbow.
        Game game = Start.NewGame();
        game.Execute("wait 300");
        Assert.Equal(TapType.Rainbow, Saved.nextEventType);
    }

    [Fact]
    public void ACaughtBigFishPaysGoldFishIntoTheBowlAndFishThenEnds()
    {
        Game game = Played();
        int bowl = ClickerFishing.Shop.Shop.GoldFishInBowl;
        Events.ActivateTappingEvent(TapType.BigFish);
        game.Execute("wait 0.1");
        // Thirty taps sent back to back, with no wait between them, to fill the bar before the
        // fish escapes.
        for (int i = 0; i < 30; i++)
        {
            game.Execute("tap");
        }
        game.Execute("wait 8");

        Assert.Equal(1, Game.GoldFish);
        Assert.Equal(bowl + 1, ClickerFishing.Shop.Shop.GoldFishInBowl);
        // Floored so any fraction in the counter does not matter; the whole part must be 1000.
        Assert.Equal(1000m, decimal.Floor(Game.GetFishCollected()));
        Assert.Null(Globals.Instance.InputManager.CurrentEvent);
        Assert.False(Events.TappingEventActive);
        // It was left BigFish for the session, holding back the rating and starter-bundle prompts.
        Assert.False(Events.BigFishEventActive());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnEscapedBigFishPaysNothing()
    {
        Game game = Played();
        Events.ActivateTappingEvent(TapType.BigFish);
        game.Execute("wait 0.1");
        // The head start of 25 is a percentage: the bar starts a quarter full, not caught.
        Assert.InRange(UnityEngine.Object.FindObjectOfType<BigFishEvent>().progressBar.fillAmount, 0.2f, 0.25f);
        // At 2 s (0.1 + 1.9) with no tap the fish is still on.
        game.Execute("wait 1.9");
        Assert.True(Events.TappingEventActive);

        // At 8 s in all, untapped, it has escaped and paid nothing.
        game.Execute("wait 6");

        Assert.Equal(0, Game.GoldFish);
        Assert.Equal(0m, Game.GetFishCollected());
        Assert.False(Events.TappingEventActive);
        Assert.False(Events.BigFishEventActive());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ARainbowTriplesEachTapAndGivesGoldFishUntilItEnds()
    {
        Game game = Played();
        Events.ActivateTappingEvent(TapType.Rainbow);
        Events.rainbowEvent.goldFishChancePerTap = 1; // every tap's roll wins, instead of one in a hundred
        game.Execute("wait 0.1");
        game.Execute("tap");
        game.Execute("tap");
        // Two taps of 1 fish, each tripled, make 6; the forced roll gives a gold fish per tap, so
        // 2.
        game.Execute("wait 1");
        Assert.Equal(6m, Game.GetFishCollected());
        Assert.Equal(2, Game.GoldFish);
        Assert.Equal("x3.0", Start.Text("fishPerTapMultiplierText"));

        // At 32.1 s the rainbow is over, so the next tap pays plainly: 6 + 1 = 7.
        game.Execute("wait 31");
        game.Execute("tap");
        game.Execute("wait 1");

        Assert.False(Events.RainbowEventActive());
        Assert.Equal(0, Game.RainbowMultiplier);
        Assert.Equal(7m, Game.GetFishCollected());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ARainbowFromABundleIsRestoredByAReload()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        Game game = Played(data);
        // Started directly with 100 s, not through the tap countdown.
        Events.ActivateRainbow(100);
        game.Execute("wait 10");
        game.Execute("quit");

        // The restarted session is not kept; Engine.Run steps the engine half a second directly.
        Start.NewGame(data);
        Engine.Run(0.5f);

        Assert.True(Events.RainbowEventActive());
        // 100 s less the 10 s waited leaves 90 at the quit, and the half second after the restart
        // takes a little more.
        Assert.InRange(Events.rainbowEvent.DurationLeft, 80, 90.5f);
        Assert.Equal(2, Game.RainbowMultiplier);
    }

    [Fact]
    public void TapsOnTheCentredRhythmIndicatorFillTheBarThatPaysTenGoldFish()
    {
        Game game = Played();
        Events.ActivateTappingEvent(TapType.Rhythm);
        var rhythm = (RhythmEvent)Events.currentActiveEvent;
        game.Execute("wait 0.1");
        // At most 1000 frames, ending once the event is over; each pass taps when the indicator is
        // near the centre, then steps a frame so it moves.
        for (int frame = 0; frame < 1000 && rhythm.IsActive; frame++)
        {
            // A player taps as the sweeping indicator passes the centre.
            if (Mathf.Abs(rhythm.indicator.localPosition.x) < 12)
            {
                game.Execute("tap");
            }
            Engine.Step(Host.Game.FrameTime);
        }
        game.Execute("wait 8");

        Assert.Equal(10, Game.GoldFish);
        Assert.False(Events.TappingEventActive);
        Assert.Null(Globals.Instance.InputManager.CurrentEvent);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABossFoundWithEnoughBaitPaysGoldFishRainAndAGalleryEntry()
    {
        // A five-second boss countdown in the save.
        Game game = Played(bossTimer: 5);
        Button bossButton = UIManager.Instance.mainPanel.bossEventButton.button;
        game.Execute("wait 0.5");
        // At 0.5 s the five seconds have not run out; at 6.5 s they have.
        Assert.False(bossButton.interactable);
        game.Execute("wait 6");
        Assert.True(Events.BossEventReady);
        Assert.True(bossButton.interactable);

        game.Execute("press bossEventButton/button");
        Assert.True(Events.BossEventActive);
        // Up to 200 taps, stopping once the boss is no longer active.
        for (int i = 0; i < 200 && Events.BossEventActive; i++)
        {
            game.Execute("tap");
        }
        game.Execute("wait 2");
        game.Execute("tap"); // dismisses the boss card
        game.Execute("wait 5");

        Assert.Equal(5, Game.GoldFish);
        Assert.True(Events.rainEvent.IsActive);
        Assert.Equal(1, Game.RainMultiplier);
        var caught = Global.Instance.CurrentGameData.bossData.datas.Single();
        Assert.Equal((BossEvent.BossType.HornShark, 1), (caught.type, caught.amountCaught));
        Assert.Equal(1, Events.GetTotalBossesCaught());
        Assert.Null(UnityEngine.Object.FindObjectOfType<BossEventWindow>());
        // The boss countdown starts again near 1800 and runs down during the waits after the
        // catch, hence a range.
        Assert.InRange(Events.EventTimers.bossEventTimer, 1780, 1800);

        // The gallery flags and shows the new catch.
        Assert.Equal(BossEvent.BossType.HornShark, UIManager.Instance.bossGallery.NewBossCaught);
        game.Execute("press settingsButton");
        game.Execute("press bossGalleryButton");
        Assert.Equal("Horn Shark", Start.Text("bossGallery/elements[0]/titleText"));
        Assert.Equal("x1", Start.Text("bossGallery/elements[0]/amountCaughtText"));
        Assert.Equal("???", Start.Text("bossGallery/elements[1]/titleText"));
        Assert.Equal(BossEvent.BossType.Null, UIManager.Instance.bossGallery.NewBossCaught);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABossNotFoundInTimePaysPartOfItsGoldAndNoRain()
    {
        // With a countdown of 0 the boss is ready after one second.
        Game game = Played(bossTimer: 0);
        game.Execute("wait 1");
        game.Execute("press bossEventButton/button");
        BossEvent boss = Events.currentBossEvent;
        // Six bait of ten: the first taps that find them, then the rest of the two hours runs out.
        for (int i = 0; i < 200 && Saved.bossEventProgress < 6; i++)
        {
            game.Execute("tap");
        }
        // Leaves one second, so the three-second wait below runs the boss out.
        boss.ReduceTimer(boss.TimeLeft - 1); // the time left passes, as it does while the app is away
        game.Execute("wait 3");
        game.Execute("tap");
        game.Execute("wait 5");

        Assert.Equal(1, Game.GoldFish); // floor(5 × 6/10 / 2)
        Assert.False(Events.rainEvent.IsActive);
        Assert.False(Events.BossEventActive);
        Assert.Empty(Global.Instance.CurrentGameData.bossData.datas);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALakeChangeEndsTheBossWithoutReward()
    {
        Game game = Played(bossTimer: 0);
        game.Execute("wait 1");
        game.Execute("press bossEventButton/button");
        Assert.True(Events.BossEventActive);

        // The Left Alt + 2 shortcut switches to lake 2 while the boss runs.
        game.Execute("key LeftAlt+Alpha2");
        game.Execute("wait 5");

        Assert.Equal(2, Globals.Instance.GridManager.currentLake);
        Assert.False(Events.BossEventActive);
        Assert.Equal(0, Saved.bossEventDurationRemaining);
        Assert.Equal(0, Game.GoldFish);
        Assert.False(Events.rainEvent.IsActive);
    }

    [Fact]
    public void RainRaisesIdleIncomeForItsStackedDurationsThenEnds()
    {
        Game game = Played();
        // The second 10 s adds to the first, 20 s in all, instead of restarting at 10.
        Events.rainEvent.Activate(10);
        Events.rainEvent.Activate(10);
        game.Execute("wait 1");
        Assert.Equal(2, Game.CombinedIdleMultiplier);
        Assert.Equal("x2.0", Start.Text("fishPerSecMultiplierText"));

        // At 16 s the rain is still on, past a single 10 s; by 21 s the 20 s are over.
        game.Execute("wait 15");
        Assert.True(Events.rainEvent.IsActive);
        game.Execute("wait 5");

        Assert.False(Events.rainEvent.IsActive);
        Assert.Equal(1, Game.CombinedIdleMultiplier);
        // Compared to one decimal place, as the leftover is a float.
        Assert.Equal(0, Saved.rainDuration, 1);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TimedBoostsCountDownAndEnd()
    {
        Game game = Played();
        // Three boosts of 5 s and one of 10 s, so their ends can be told apart.
        Events.EventTimers.ActivateBoost(ClickerFishing.Shop.Shop.BoostType.DoubleIncome1, 5);
        Events.EventTimers.ActivateBoost(ClickerFishing.Shop.Shop.BoostType.DoubleBaitChance1, 5);
        Events.EventTimers.ActivateBoost(ClickerFishing.Shop.Shop.BoostType.DoubleRareFishRate1, 5);
        Events.EventTimers.ActivateBoost(ClickerFishing.Shop.Shop.BoostType.DoubleGoldFishChance1, 10);
        game.Execute("wait 0.1");
        game.Execute("tap");
        game.Execute("wait 1");
        // One tap pays 2 under double income.
        Assert.Equal(2m, Game.GetFishCollected());

        // At 7.1 s the 5 s boosts are over, the 10 s one not; at 12.1 s it is.
        game.Execute("wait 6");

        Assert.False(Game.DoubleIncome || Game.DoubleBaitChance || Game.DoubleRareFishChance);
        Assert.True(Game.DoubleGoldFishChance);
        game.Execute("wait 5");
        Assert.False(Game.DoubleGoldFishChance);
    }

    [Fact]
    public void ABoostThatRanOutWhileAwayStaysOverAfterTheNextStart()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        Game game = Played(data);
        // Far shorter than the two hours the save will later claim the app was away.
        Events.EventTimers.ActivateBoost(ClickerFishing.Shop.Shop.BoostType.DoubleBaitChance1, 100);
        game.Execute("wait 1");
        game.Execute("quit");
        // Two hours away: rewrite the save's exit time.
        var saves = new SaveManager(new BinaryFormatterSaveLoad<GameData>());
        GameData saved = saves.Load(saves.GetSaveName());
        saved.timeAtAppExit = DateTime.Now.AddHours(-2);
        saves.Save(saved, saves.GetSaveName());

        Game back = Start.NewGame(data);
        back.Execute("wait 1");
        // 100 s less the 1 s waited leaves 99, which two hours away use up.
        Assert.False(Game.DoubleBaitChance);
        back.Execute("quit");

        // A second restart, with no time rewritten, must still find the boost over.
        Start.NewGame(data).Execute("wait 1");
        Assert.False(Game.DoubleBaitChance);
    }

    static Chest SpawnChest(Game game, int kind)
    {
        // The chest timer's roll picks the kind at random; this takes the one the test is about, and no other rolls in.
        Events.EventTimers.AllowChests(false);
        // Prefab 0 is a CheapChest, 1 an AdChest and 2 a TimedChest, as the callers' casts
        // require; it goes under the level's chest spawn point.
        Events.currentActiveChest = UnityEngine.Object.Instantiate(Events.chestPrefabs[kind], Globals.Instance.LevelManager.currentLevelSetup.chestSpawnPoint);
        game.Execute("wait 3");
        return Events.currentActiveChest;
    }

    [Fact]
    public void AfterItsTimerAChestAppearsAtTheSpawnPointAndExpiresUnopened()
    {
        Game game = Played();
        // Through the first 170 s no chest appears; then the loop gives the rolls up to 100 s
        // more.
        game.Execute("wait 170");
        Assert.Null(Events.currentActiveChest);
        for (int i = 0; i < 100 && Events.currentActiveChest == null; i++)
        {
            game.Execute("wait 1"); // a roll each second, its chance growing
        }

        Chest chest = Events.currentActiveChest;
        Assert.NotNull(chest);
        Assert.Equal(Globals.Instance.LevelManager.currentLevelSetup.chestSpawnPoint, chest.transform.parent);
        // The roll picks any kind, so the expiry checks below apply only to other chests.
        if (chest is TimedChest)
        {
            return; // a timed chest keeps till it unlocks
        }
        game.Execute("wait 65");
        // Compared with == rather than Assert.Null: a destroyed UnityEngine.Object is still a live
        // C# reference, and only the == overload reports it as null.
        Assert.True(chest == null);
        Assert.Null(Events.currentActiveChest);
        Assert.InRange(Events.EventTimers.chestEventTimer, 170, 180);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ACheapChestPaysFishAndItsAdButtonGoesWhenNoAdLoads()
    {
        Game game = Played();
        CheapChest chest = (CheapChest)SpawnChest(game, 0);
        decimal reward = chest.fishReward;
        Assert.True(reward > 0);

        game.Execute("press CheapChest(Clone)");
        Assert.Equal($"<sprite=\"iconsUI\" name=\"fish02\">{NumberFormatter.FormatNumber(reward)}", Start.Text("CheapChestPopup(Clone)/rewardText"));
        // No ad is ready here, so by six seconds the popup has hidden its ad button.
        game.Execute("wait 6");
        Assert.False(UIManager.Instance.CurrentOpenPopup.GetComponent<CheapChestPopup>().adButton.gameObject.activeSelf);
        game.Execute("press claimButton");
        game.Execute("wait 6");

        Assert.Equal(reward, decimal.Floor(Game.GetFishCollected()));
        Assert.True(chest == null);
        Assert.Null(UIManager.Instance.CurrentOpenPopup);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnAdChestPaysGoldFishOnlyThroughAWatchedAd()
    {
        Game game = Played();
        SpawnChest(game, 1);
        game.Execute("press AdChest(Clone)");
        game.Execute("wait 6");
        game.Execute("press exitButton");
        Assert.Equal(0, Game.GoldFish);
        Assert.NotNull(Events.currentActiveChest);

        // Static switches: an ad now counts as loaded and the next show reports it watched to the
        // end.
        Advertisement.TestReady = true;
        Advertisement.TestFinishNextShow = true;
        int bowl = ClickerFishing.Shop.Shop.GoldFishInBowl;
        try
        {
            game.Execute("press AdChest(Clone)");
            game.Execute("press adButton");
        }
        finally
        {
            // Reset even if a press throws, so later tests do not find a ready ad.
            Advertisement.TestReady = false;
        }
        game.Execute("wait 5");

        Assert.Equal(5, Game.GoldFish);
        Assert.Equal(bowl + 5, ClickerFishing.Shop.Shop.GoldFishInBowl);
        Assert.Null(Events.currentActiveChest);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATimedChestOpensForGoldFishOrAfterItsTimeAndRaisesAPerksChestBonus()
    {
        Game game = Played();
        var perks = Globals.Instance.Player.PerkManager.playerPerks;
        TimedChest chest = (TimedChest)SpawnChest(game, 2);
        game.Execute("press TimedChest(Clone)");
        Assert.Equal("<sprite=\"iconsUI\" name=\"goldfish01\">4", Start.Text("purchaseButton"));
        game.Execute("press purchaseButton"); // too few gold fish: the bowl opens instead
        Assert.False(chest.Unlocked);
        Assert.Equal(0, perks.Sum(p => p.ChestBonusCount));

        Game.GoldFish = 10; // as bought in the shop
        game.Execute("press TimedChest(Clone)");
        game.Execute("press purchaseButton");
        game.Execute("wait 7");
        // 10 gold fish less the price of 4 leaves 6, and the perk the chest names gains one bonus.
        Assert.Equal(6, Game.GoldFish);
        Assert.Equal(1, perks[chest.rewardPerkIndex].ChestBonusCount);
        Assert.Null(Events.currentActiveChest);

        chest = (TimedChest)SpawnChest(game, 2);
        // At 483 s after spawning (3 + 480) the chest has unlocked by time and opens free: gold
        // stays 6, bonuses reach 2.
        game.Execute("wait 480");
        Assert.True(chest.Unlocked);
        game.Execute("press TimedChest(Clone)");
        game.Execute("press purchaseButton");
        game.Execute("wait 7");
        Assert.Equal(6, Game.GoldFish);
        Assert.Equal(2, perks.Sum(p => p.ChestBonusCount));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATapMayCatchTheLakesRareFishWhichPaysAndFillsTheGallery()
    {
        Game game = Played();
        UniqueFishManager rare = Globals.Instance.UniqueFishManager;
        // Configuration 0 is the marble trout the checks expect; the changed copy is stored back.
        var trout = rare.uniqueFishConfigs.configs[0];
        trout.baseChance = 1; // the next tap's roll wins, instead of one in two hundred
        rare.uniqueFishConfigs.configs[0] = trout;
        rare.rateSoftCap = 1;
        rare.LevelChanged(1);

        game.Execute("tap");
        game.Execute("wait 1");

        // A plain tap pays 1, so 101 means the catch paid about 100.
        Assert.Equal(101m, decimal.Round(Game.GetFishCollected()));
        var caught = Global.Instance.CurrentGameData.uniqueFishData.datas.Single();
        Assert.Equal((UniqueFishManager.UniqueFishType.MarbleTrout, 1), (caught.type, caught.amountCaught));
        Assert.True(rare.CurrentFishCaught);
        Assert.Equal(UniqueFishManager.UniqueFishType.MarbleTrout, UIManager.Instance.uniqueFishGallery.NewFishCaught);
        game.Execute("press settingsButton");
        game.Execute("press uniqueGalleryButton");
        Assert.NotEqual("???", Start.Text("uniqueFishGallery/elements[0]/titleText"));
        Assert.Equal("???", Start.Text("uniqueFishGallery/elements[1]/titleText"));
        Assert.Empty(Engine.Exceptions);
    }
}
