/*
 * Plays the shop, the gold fish bowl, bundles, special offers, ads, idle income, saving,
 * notifications, settings, consent, rating and promo prompts through the Host harness. Purchases
 * and ads succeed only when a test sets StandInStore.ApproveNextPurchase, Advertisement.TestReady
 * or Advertisement.TestFinishNextShow before the press, so a press without them checks the refusal
 * path. Tests that read log lines set the static Debug.Handler, and Dispose clears it after each
 * test. The GM, Data and ShopPopup helpers read the current game's singletons, and tests that quit
 * and restart share a fresh temporary folder for their save.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using ClickerFishing;
using ClickerFishing.Data;
using ClickerFishing.Shop;
using ClickerFishing.Systems;
using ClickerFishing.Systems.SaveLoad;
using ClickerFishing.UI;
using Host;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using ShopS = ClickerFishing.Shop.Shop;

// Issue 8: the shop, the bowl, bundles and offers, ads, idle income, saving, notifications, settings and prompts.
public class ShopServicesTests : IDisposable
{
    static GameManager GM => Globals.Instance.GameManager;
    static GameData Data => Global.Instance.CurrentGameData;
    static ShopPopup ShopPopup => UIManager.Instance.shopPopup;
    /// <summary>
    /// Only the first two parts of the path are used: an object named by the second whose parent is
    /// named by the first.
    /// </summary>
    static bool Shown(string path) => Engine.AllObjects().Any(o => o.name == path.Split('/')[1] && o.transform.parent.name == path.Split('/')[0]);

    // The log handler is process-wide: no test leaves it set for the next game.
    public void Dispose() => Debug.Handler = null;

    [Fact]
    public void TheStoreRefusesAPackAndAnApprovedOneGrantsItsGoldFish()
    {
        Game game = Start.NewGame();
        game.Execute("press shopButton");
        Assert.True(ShopPopup.isActiveAndEnabled);
        // Element 1 of the gold fish holder is the second tier pack.
        Assert.Equal("$1.99", Start.Text("goldfishHolder/elements[1]/priceText"));

        // Without approval no gold fish arrive and no analytics event is sent.
        game.Execute("press goldfishHolder/elements[1]/PurchasePressed");
        Assert.Equal(0, GM.GoldFish);
        Assert.Empty(AppsFlyer.Events);

        StandInStore.ApproveNextPurchase = true;
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a comma decimal
        game.Execute("press goldfishHolder/elements[1]/PurchasePressed");
        // Restored right after the press, before any assertion can throw, so the culture does not
        // stay set for later tests.
        CultureInfo.CurrentCulture = culture;
        // The approved pack grants 150 gold fish and counts one in-app purchase.
        Assert.Equal(150, GM.GoldFish);
        Assert.Equal(1, Data.shopData.inAppPurchases);
        var purchase = AppsFlyer.Events.Single();
        // The revenue reads "1.99" with a dot although the press ran under a comma culture, so the
        // value sent does not follow the current culture.
        Assert.Equal(("af_purchase", "goldfish_tier2", "goldfish", "1.99"), (purchase.name, purchase.values["af_content_id"], purchase.values["af_content_type"], purchase.values["af_revenue"]));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void WhileTheStoreIsNotInitializedTheShopAndBowlShowTheirErrorOverlays()
    {
        Game game = Start.NewGame();
        // No store answering: the stand-in always initializes, so its controller is taken away.
        typeof(InAppPurchase).GetField("_storeController", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Globals.Instance.FrameworkBindings.InAppPurchase, null);

        // The controller is cleared before the shop first opens, so its price load already finds
        // no store.
        game.Execute("press shopButton");
        Assert.True(ShopPopup.goldfishHolder.errorOverlay.gameObject.activeSelf);
        Assert.True(ShopPopup.bundleHolder.errorOverlay.gameObject.activeSelf);
        Assert.Equal("", Start.Text("goldfishHolder/elements[0]/priceText"));
        game.Execute("press closeButton");
        // The bowl, opened from its own button, shows its error overlay too.
        game.Execute("press bowlButtonTransform");
        Assert.True(UIManager.Instance.hud.bowl.errorOverlay.gameObject.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }
    [Fact]
    public void GoldFishBuyRainAndWithoutThemTheBowlOrTheShopOpens()
    {
        Game game = Start.NewGame();
        game.Execute("press shopButton");
        // An hour of rain costs 10 gold fish.
        game.Execute("press rain1hButton");
        // 0 gold fish, but the bowl (22) covers the 10 of the rain: the bowl opens, nothing is paid.
        Assert.True(UIManager.Instance.hud.bowl.isActiveAndEnabled);
        Assert.False(Globals.Instance.EventManager.rainEvent.IsActive);

        game.Execute("press hud/bowl/Close");
        GM.GoldFish = 15; // As won in play.
        game.Execute("press shopButton");
        game.Execute("press rain1hButton");
        // 15 less the 10 of the rain leaves 5; the shop then closes.
        Assert.Equal(5, GM.GoldFish);
        Assert.False(ShopPopup.isActiveAndEnabled);
        Assert.True(Globals.Instance.EventManager.rainEvent.IsActive);
        // About an hour left, with ten seconds of slack for frames.
        Assert.InRange(Globals.Instance.EventManager.rainEvent.GetDurationLeft(), 3590, 3600);

        // A 24 h time skip (100) is more than the gold fish and the bowl: the shop opens at its gold fish.
        UIManager.Instance.offerPopup.OfferPressed(SpecialOfferCanvas.OfferType.TimeSkip24h);
        Assert.True(ShopPopup.isActiveAndEnabled);
        // The refused skip leaves the 5 gold fish untouched.
        Assert.Equal(5, GM.GoldFish);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ATimeSkipPaysTheFishOfItsHourShortensTheTimersAndLocksInputWhileItPlays()
    {
        Game game = Start.NewGame();
        GM.GoldFish = 10;
        Globals.Instance.Player.ContraptionManager.CombinedFPS = 2; // Tools placed: 2 fish a second.
        // One second for the set rate to take effect before the fish baseline is read.
        game.Execute("wait 1");
        decimal fish = GM.GetFishCollected();
        // Recorded so the skip's 3600-second cut, floored at 0, can be checked.
        float bossTimer = Globals.Instance.EventManager.EventTimers.bossEventTimer;
        game.Execute("press shopButton");
        game.Execute("press timeskip1hElement");

        Assert.Equal(0, GM.GoldFish);
        Assert.Equal(Math.Max(bossTimer - 3600, 0), Globals.Instance.EventManager.EventTimers.bossEventTimer, 1f);
        // Input stays locked while the skip effect plays and returns after 3.5 seconds.
        Assert.False(Globals.Instance.InputManager.AllowInput);
        Assert.True(UIManager.Instance.shopPopup.timeskipHolder.timeSkipEffect.isActiveAndEnabled);
        game.Execute("wait 3.5");
        Assert.True(Globals.Instance.InputManager.AllowInput);
        // 2 fish a second over an hour is 7200; the extra 8 allows four seconds of live catch at 2
        // a second during the waits.
        Assert.InRange(GM.GetFishCollected() - fish, 7200, 7200 + 2 * 4);
        Assert.Empty(Engine.Exceptions);
    }
    [Fact]
    public void AnApprovedBundleGrantsGoldBoostAndRainbowAndRainbowGoldFillsTheBowl()
    {
        Game game = Start.NewGame();
        game.Execute("press shopButton");
        StandInStore.ApproveNextPurchase = true;
        // Element 3 of the bundle holder.
        game.Execute("press bundleHolder/elements[3]/PurchasePressed");
        Assert.Equal(300, GM.GoldFish);
        Assert.True(GM.DoubleGoldFishChance);
        // Double gold fish chance for an hour.
        Assert.Equal(3600, Globals.Instance.EventManager.EventTimers.doubleGoldFishChanceTimer, 1f);
        Assert.True(Globals.Instance.EventManager.RainbowEventActive());

        game.Execute("press closeButton");
        Globals.Instance.EventManager.rainbowEvent.goldFishChancePerTap = 1; // Every tap wins one, rather than 1 in 50.
        game.Execute("tap");
        game.Execute("tap");
        // Each tap wins one gold fish: 300 becomes 302.
        Assert.Equal(302, GM.GoldFish);
        Assert.Equal(22, ShopS.GoldFishInBowl);
        // The static bowl count and the saved shopData must agree.
        Assert.Equal(22, Data.shopData.goldFishInBowl);
        Assert.Equal("24", Start.Text("goldFishInBowlText"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheBowlShowsItsTierAndPriceAndAnApprovedPurchasePaysItOut()
    {
        Game game = Start.NewGame();
        game.Execute("press bowlButtonTransform");
        GoldFishBowl bowl = UIManager.Instance.hud.bowl.bowl;
        // A fresh bowl shows only its first tier, with its pack price.
        Assert.True(bowl.tier1sprite.activeSelf);
        Assert.False(bowl.tier2sprite.activeSelf);
        Assert.Equal("<sprite=\"iconsUI\" name=\"goldfish01\">22", Start.Text("totalGoldFishText"));
        Assert.Equal("$4.99", Start.Text("bowl/purchaseButton/priceText"));

        game.Execute("press bowl/purchaseButton");
        // A refused press leaves 0 gold fish and 20 in the bowl.
        Assert.Equal((0, 20), (GM.GoldFish, ShopS.GoldFishInBowl));

        StandInStore.ApproveNextPurchase = true;
        game.Execute("press bowl/purchaseButton");
        // Approved, the player gets 22 gold fish, the bowl's 20 stay and its multiplier becomes
        // 1.2; the shown 24 is 20 × 1.2.
        Assert.Equal((22, 20, 1.2f), (GM.GoldFish, ShopS.GoldFishInBowl, ShopS.GoldFishBowlMultiplier));
        Assert.Equal("24", Start.Text("goldFishInBowlText"));
        Assert.Equal("fishbowl", AppsFlyer.Events.Single().values["af_content_type"]);

        // Past the second threshold the bowl shows three tiers.
        ShopS.GoldFishInBowl = 300; // As won in play.
        game.Execute("press hud/bowl/Close");
        // Closed and reopened so the tiers are redrawn: at 300, tier 3 shows with tier 2's glow
        // but not tier 4.
        game.Execute("press bowlButtonTransform");
        Assert.True(bowl.tier3sprite.activeSelf && bowl.tier2Glow.activeSelf);
        Assert.False(bowl.tier4sprite.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheStarterBundlePromptOpensPastFiftyFishASecondAndAnApprovedPurchaseClosesIt()
    {
        Game game = Start.NewGame();
        game.Execute("wait 1");
        // One second in, with no tools, no prompt has opened.
        Assert.False(UIManager.Instance.bundlePopup.isActiveAndEnabled);
        Globals.Instance.Player.ContraptionManager.CombinedFPS = 51; // Tools placed: 51 fish a second.
        game.Execute("wait 0.1");
        // 51 fish a second opens it on the next frame and sets starterBundleStep to 1.
        Assert.True(UIManager.Instance.bundlePopup.isActiveAndEnabled);
        Assert.Equal(1, Data.starterBundleStep);
        Assert.Equal("Buy for $5.99", Start.Text("bundlePopup/priceText"));

        game.Execute("press BuyButtonPressed");
        // A refused purchase keeps the prompt open and pays no gold fish.
        Assert.True(UIManager.Instance.bundlePopup.isActiveAndEnabled);
        Assert.Equal(0, GM.GoldFish);

        game.Execute("wait 1");
        StandInStore.ApproveNextPurchase = true;
        game.Execute("press BuyButtonPressed");
        Assert.False(UIManager.Instance.bundlePopup.isActiveAndEnabled);
        // The approved bundle gives 100 gold fish, double income, a saved bought flag and the
        // rainbow event.
        Assert.Equal(100, GM.GoldFish);
        Assert.True(GM.DoubleIncome && Data.starterBundleBought);
        Assert.True(Globals.Instance.EventManager.RainbowEventActive());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheOfferBannerShowsAnOfferAndABoughtOneMakesWayForAnother()
    {
        Game game = Start.Played(); // on a new game the tutorial holds the first offer back
        SpecialOfferCanvas offers = UIManager.Instance.offerPopup;
        // One and a half seconds for the banner to show its first offer.
        game.Execute("wait 1.5");
        SpecialOffer shown = offers.currentOffer;
        Assert.Contains(shown.type, new[] { SpecialOfferCanvas.OfferType.RareBundle, SpecialOfferCanvas.OfferType.GoldBundle, SpecialOfferCanvas.OfferType.StarterBundle });
        Assert.StartsWith("$", shown.price.text);

        StandInStore.ApproveNextPurchase = true;
        game.Execute("press " + shown.name + "/OfferPressed");
        // 100 to 300 covers the gold fish of whichever bundle type was offered.
        Assert.InRange(GM.GoldFish, 100, 300);
        game.Execute("wait 2.5");
        Assert.NotEqual(shown.type, offers.currentOffer.type);
        // The bought offer's object has been destroyed, and Unity's == reports a destroyed object
        // as null.
        Assert.True(shown == null);
        Assert.Empty(Engine.Exceptions);
    }
    [Fact]
    public void WhenPricesAreDueTheShopReloadsThemBehindItsLoadingOverlay()
    {
        Game game = Start.NewGame();
        ShopHelper helper = Globals.Instance.ShopHelper;
        helper.priceUpdateInterval = 1; // Rather than 30 minutes.
        game.Execute("wait 1.5");
        // With a one-second interval, after 1.5 seconds a price update is due.
        Assert.True(helper.WaitingForUpdate);
        // Restored so no further update falls due during the test.
        helper.priceUpdateInterval = 1800;

        game.Execute("press shopButton");
        // Opening the shop while an update is due shows the loading overlay until the prices
        // arrive a second later.
        Assert.True(ShopPopup.loadingOverlay.gameObject.activeSelf);
        game.Execute("wait 1");
        Assert.False(ShopPopup.loadingOverlay.gameObject.activeSelf);
        Assert.False(helper.WaitingForUpdate || helper.loadingPrices);
        // The update time recorded lies between 1.5 and 3 seconds of game time.
        Assert.InRange(helper.previousPriceUpdateTime, 1.5f, 3f);
        Assert.Equal("$0.99", Start.Text("goldfishHolder/elements[0]/priceText"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AdButtonsLoadThenAFinishedAdGivesItsRewardUpToTheDailyLimit()
    {
        Game game = Start.NewGame();
        game.Execute("press shopButton");
        // With no ad ready, the rain button shows its loading image instead of the ad image.
        Assert.True(ShopPopup.rainLoadingImage.gameObject.activeSelf && !ShopPopup.rainAdImage.gameObject.activeSelf);
        game.Execute("wait 6");
        // After six seconds the loading image hides.
        Assert.False(ShopPopup.rainLoadingImage.gameObject.activeSelf);
        game.Execute("press rainAdButton"); // No ad ready: nothing.
        Assert.False(Globals.Instance.EventManager.rainEvent.IsActive);
        game.Execute("press closeButton");
        game.Execute("press shopButton");
        game.Execute("press closeButton"); // closed while it waits for an ad

        Advertisement.TestReady = true;
        game.Execute("press shopButton");
        // With an ad ready, reopening the shop ends the wait at once.
        Assert.False(ShopPopup.WaitingForAd || ShopPopup.rainLoadingImage.gameObject.activeSelf);
        // It covers one show, so it is set again before each ad.
        Advertisement.TestFinishNextShow = true;
        game.Execute("press rainAdButton");
        Assert.True(Globals.Instance.EventManager.rainEvent.IsActive);
        Assert.Equal(1, Data.rainAdsWatched);
        // One ad watched of the five for 20 hours leaves 4.
        Assert.Equal("4 more ads for 20 hours of rain!", Start.Text("bonusText"));

        for (int i = 0; i < 3; i++)
        {
            Advertisement.TestFinishNextShow = true;
            game.Execute("press timeskipAdButton");
        }
        Assert.Equal(3, Data.timeSkipAdsWatched);
        // After three time skip ads the button hides for the day.
        Assert.False(ShopPopup.timeskipAdButton.gameObject.activeSelf);

        // A new day clears the counts.
        Data.timeAtAppExit = DateTime.Now.AddDays(-1);
        game.Execute("resume");
        Assert.Equal((0, 0), (Data.rainAdsWatched, Data.timeSkipAdsWatched));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ResumingPaysTheFishCaughtWhileAwayAtTheRainRateCappedAtAnHourAndAnAdDoublesThem()
    {
        Game game = Start.NewGame();
        Globals.Instance.Player.ContraptionManager.CombinedFPS = 2; // Tools placed: 2 fish a second.
        GM.GoldFish = 10;
        game.Execute("press shopButton");
        // An hour of rain, paid with 10 gold fish.
        game.Execute("press rain1hButton");
        float bossTimer = Globals.Instance.EventManager.EventTimers.bossEventTimer;
        game.Execute("pause");
        // Two hours away.
        Data.timeAtAppExit = DateTime.Now.AddHours(-2);
        // The private pause time is set to the same moment, so the resume also measures two hours
        // away.
        typeof(BackgroundManager).GetField("_dateTimeWhenPaused", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(UnityEngine.Object.FindObjectOfType<BackgroundManager>(), Data.timeAtAppExit);
        decimal fish = GM.GetFishCollected();
        // An ad is ready so the popup can offer doubling.
        Advertisement.TestReady = true;
        game.Execute("resume");
        Assert.True(UIManager.Instance.fishGainedWhileAwayPopup.isActiveAndEnabled);
        game.Execute("wait 2.5"); // The catch counts up.

        // The hour is all rain: 4 fish a second rather than 2.
        decimal gained = GM.GetFishCollected() - fish;
        // 3600 seconds at 4 fish is 14,400, inside the range: only the first hour, all of it rain,
        // is paid.
        Assert.InRange(gained, 14380, 14410);
        // Time away also runs down the boss timer and the rain.
        Assert.Equal(0, Globals.Instance.EventManager.EventTimers.bossEventTimer);
        Assert.False(Globals.Instance.EventManager.rainEvent.IsActive);

        Advertisement.TestFinishNextShow = true;
        game.Execute("press fishGainedWhileAwayPopup/adButton");
        game.Execute("wait 2.5");
        // The doubled total may run up to 4 fish over 2 × gained from live catch during the
        // count-up.
        Assert.InRange(GM.GetFishCollected() - fish, 2 * gained, 2 * gained + 4);
        // The ad button is gone once used.
        Assert.False(Shown("fishGainedWhileAwayPopup/adButton") );
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AFocusGainWithNoPauseBeforeItPaysNothing()
    {
        Game game = Start.NewGame();
        Globals.Instance.Player.ContraptionManager.CombinedFPS = 2;
        decimal fish = GM.GetFishCollected();
        // A resume with no pause before it.
        game.Execute("resume");
        Assert.Equal(fish, GM.GetFishCollected());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ScaledIdleGainsPayTheRainAndPlainSecondsPastTheFirstHourOnceAtTheHourScale()
    {
        Start.NewGame();
        Globals.Instance.Player.ContraptionManager.CombinedFPS = 2; // 4 fish a second in rain
        // 2 to the power −0.75, about 0.595: the factor for time past the first hour.
        decimal scale = (decimal)(1 / Mathf.Pow(2, 0.75f));
        // Two hours away, half an hour of it rain: the second hour is all plain.
        Data.eventData.rainDuration = 1800;
        // 7200 + 3600 + 7200 × 0.595, about 15,081 fish.
        Assert.Equal(1800 * 4 + 1800 * 2 + 3600 * 2 * scale, TimePassedChecker.CalculateIdleFishGained(TimeSpan.FromHours(2)));
        // An hour and a half of rain: the second hour has half an hour of each.
        Data.eventData.rainDuration = 5400;
        // 14,400 + 10,800 × 0.595, about 20,822 fish.
        Assert.Equal(3600 * 4 + (1800 * 4 + 1800 * 2) * scale, TimePassedChecker.CalculateIdleFishGained(TimeSpan.FromHours(2)));
    }

    [Fact]
    public void AStartAfterTimeAwayShowsAndPaysTheFishOfThatTime()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        // A first start and quit writes the save file edited below.
        Start.NewGame(data).Execute("quit");
        // The save as a player leaves it: a trap on the lake, ten minutes ago.
        var saves = new SaveManager(new BinaryFormatterSaveLoad<GameData>());
        GameData saved = saves.Load(saves.GetSaveName());
        // The first land slot becomes shallow water holding a level-1 trap.
        GridSlotData water = saved.lakeData.gridSlotDatas.First(d => d.type == GridManager.SlotType.Land);
        (water.type, water.slotTypeName, water.hasContraption) = (GridManager.SlotType.ShallowWater, "Shallow", true);
        water.toolData = new ToolData { toolType = ToolBase.Tool.FishTrap, currentLevel = 1 };
        // Ten minutes ago is 600 seconds away.
        saved.timeAtAppExit = DateTime.Now.AddMinutes(-10);
        saved.eventData.doubleIncomeTimer = 10; // a double-income boost's last seconds double none of the time away
        // Written under the name the game loads.
        saves.Save(saved, "GameData");

        Start.NewGame(data);
        Engine.Run(2.5f); // The catch counts up.
        decimal fps = GM.CombinedFishPerSecond;
        Assert.True(fps > 0);
        Assert.True(UIManager.Instance.fishGainedWhileAwayPopup.isActiveAndEnabled);
        // The popup's number is read after the last '>' of its rich-text tag.
        Assert.InRange(int.Parse(Start.Text("fishesText").Split('>').Last()), 600, 603);
        // The total must match 600 to 606 seconds at the combined rate.
        Assert.InRange(GM.GetFishCollected(), fps * 600, fps * 606);
        Assert.Empty(Engine.Exceptions);
    }
    [Fact]
    public void PausingSavesAndTheNextStartLoadsItAndTheGameAutosavesEveryFiveMinutes()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        Game game = Start.NewGame(data);
        game.Execute("tap");
        game.Execute("tap");
        GM.GoldFish = 15; // As won in play.
        game.Execute("press shopButton");
        game.Execute("press rain1hButton");
        game.Execute("press settingsButton");
        game.Execute("press MuteSoundPressed");
        // 301 seconds passes the five-minute autosave, which must hold the 5 gold fish left after
        // the rain.
        game.Execute("wait 301");
        var saves = new SaveManager(new BinaryFormatterSaveLoad<GameData>());
        Assert.Equal(5, saves.Load(saves.GetSaveName()).goldFish);
        // Changed after the autosave, so only the quit's save can carry 7.
        GM.GoldFish = 7;
        game.Execute("quit");

        Start.NewGame(data);
        Engine.Run(0.5f);
        // The two taps' 2 fish come back.
        Assert.Equal("2", Start.Text("fishCollectedText"));
        Assert.Equal(7, GM.GoldFish);
        // About 3600 − 301 = 3299 seconds of rain remain.
        Assert.InRange(Globals.Instance.EventManager.rainEvent.GetDurationLeft(), 3280, 3300);
        Assert.True(Globals.Instance.AudioManager.SoundMuted);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PausingSchedulesTheRemindersAndResumingCancelsThem()
    {
        Game game = Start.NewGame();
        GM.GoldFish = 10;
        game.Execute("press shopButton");
        game.Execute("press rain1hButton");
        game.Execute("pause");
        // Pausing schedules reminders under keys 2, 4, 5 and 7.
        Assert.Equal(new[] { 2, 4, 5, 7 }, LocalNotification.Scheduled.Keys.OrderBy(k => k));
        Assert.Equal("Tap event ready!", LocalNotification.Scheduled[7].title);
        // Key 2's delay matches the hour of rain left.
        Assert.InRange(LocalNotification.Scheduled[2].delay, 3590, 3600);
        Assert.Equal((3600L, "Your nets are full!"), (LocalNotification.Scheduled[5].delay, LocalNotification.Scheduled[5].title));
        game.Execute("resume");
        // Resuming cancels every scheduled reminder.
        Assert.Empty(LocalNotification.Scheduled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void SettingsMuteAndShowTheVersionAndTheLanguagePanelSwitchesTheTexts()
    {
        Game game = Start.NewGame();
        game.Execute("press settingsButton");
        Assert.Equal("Version 1.0", Start.Text("textVersion"));
        game.Execute("press MuteSoundPressed");
        game.Execute("press MuteMusicPressed");
        // Both mutes are saved and their icons switch.
        Assert.True(Data.settingsData.soundMuted && Data.settingsData.musicMuted);
        SettingsPanel settings = UIManager.Instance.hud.settings;
        Assert.True(settings.iconAudioOff.activeSelf && !settings.iconAudioOn.activeSelf && settings.iconMusicOff.activeSelf);

        game.Execute("press LanguagePressed");
        // FI switches the titles and the version label; EN switches them back.
        game.Execute("press FI");
        Assert.Equal(("Asetukset", "Versio 1.0", "Kieli"), (Start.Text("titleSettings"), Start.Text("textVersion"), Start.Text("languagePanel/titleText")));
        game.Execute("press EN");
        Assert.Equal(("Settings", "Language"), (Start.Text("titleSettings"), Start.Text("languagePanel/titleText")));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheStatsPopupShowsTotalsMultipliersAndBoosts()
    {
        Game game = Start.NewGame();
        GM.GoldFish = 15;
        game.Execute("press shopButton");
        game.Execute("press rain1hButton");
        game.Execute("tap");
        game.Execute("press statsButton");
        // 15 less 10 leaves 5 gold fish; one tap caught 1 fish.
        Assert.Equal(("Statistics", "5", "1"), (Start.Text("_title"), Start.Text("_goldfish"), Start.Text("_fish")));
        // X2 while it rains, and "-" with no double-income boost.
        Assert.Equal(("X1", "X2", "-"), (Start.Text("_lakeMultiplier"), Start.Text("_rainMultiplier"), Start.Text("_doubleIncomeTimer")));
        Assert.Equal(("0", "0%"), (Start.Text("_fps"), Start.Text("_progressBarPercentage")));
        Assert.NotEqual("-", Start.Text("_rainMultiplierTimer"));
        Assert.Empty(Engine.Exceptions);
    }
    [Fact]
    public void TheConsentPanelOpensOnANewGameAndAcceptingSavesItAndPassesConsentToAds()
    {
        var logs = new System.Collections.Generic.List<string>();
        // Log messages are collected so the opened links and the ads metadata can be checked.
        Debug.Handler = (kind, message) => logs.Add(message);
        string data = Directory.CreateTempSubdirectory().FullName;
        Game game = Start.NewGame(data);
        Assert.True(Shown("parentCanvas/consentPanel"));
        // The button is held to read its interactable state.
        Button accept = Game.Find("acceptButton").GetComponent<Button>();
        game.Execute("press acceptButton"); // Not ticked yet: nothing.
        Assert.False(Data.termsAccepted);
        game.Execute("press acceptToggle");
        Assert.True(accept.interactable);
        game.Execute("press acceptToggle");
        // Unticking makes the button non-interactable again.
        Assert.False(accept.interactable);
        game.Execute("press acceptButton"); // Not interactable: nothing.
        Assert.False(Data.termsAccepted);

        game.Execute("press TermsOfUsePressed");
        // The terms button logs an OpenURL line, and the description carries the same link.
        Assert.Contains("OpenURL https://docs.example/terms-of-use", logs);
        Assert.Contains("<link=https://docs.example/terms-of-use>", Start.Text("descriptionText"));
        game.Execute("press acceptToggle");
        game.Execute("press acceptButton");
        Assert.True(Data.termsAccepted);
        Assert.False(Shown("parentCanvas/consentPanel"));
        // Accepting passes GDPR consent to Unity Ads as metadata, seen in the log.
        Assert.Contains("Unity Ads: metadata gdpr: [consent, true]", logs);
        game.Execute("quit");

        Start.NewGame(data);
        // termsAccepted was saved, so the panel does not open again.
        Assert.False(Shown("parentCanvas/consentPanel"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheRateMePromptOpensPastAMillionFishAndRatingOpensTheStore()
    {
        var logs = new System.Collections.Generic.List<string>();
        Debug.Handler = (kind, message) => logs.Add(message);
        Game game = Start.NewGame();
        GM.AddFish(999_000); // As caught in play.
        // 999,000 is below a million, so no prompt after three seconds.
        game.Execute("wait 3");
        Assert.False(UIManager.Instance.rateMePopup.isActiveAndEnabled);
        // 2,000 more make 1,001,000, past a million.
        GM.AddFish(2_000);
        game.Execute("wait 3");
        Assert.True(UIManager.Instance.rateMePopup.isActiveAndEnabled);
        Assert.Equal("You caught your first million fish! Please rate the game.", Start.Text("rateMePopup/description"));
        Assert.Equal(1, Data.gameRatedStep);

        game.Execute("press RateNowPressed");
        Assert.Contains("OpenURL market://details?id=com.garberio.clickbait", logs);
        // Rating logs the store link, marks the game rated and closes the prompt.
        Assert.True(Data.gameRated);
        Assert.False(UIManager.Instance.rateMePopup.isActiveAndEnabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheRateMePromptOverAnotherPopupLeavesThatOneCurrentWhenClosed()
    {
        Game game = Start.Played();
        game.Execute("press settingsButton");
        // The settings panel is the current popup before the prompt opens.
        Popup settings = UIManager.Instance.CurrentOpenPopup;
        Assert.IsType<SettingsPanel>(settings);
        GM.AddFish(1_001_000);
        game.Execute("wait 3");
        Assert.True(UIManager.Instance.rateMePopup.isActiveAndEnabled);

        game.Execute("press rateMePopup/Close");
        Assert.False(UIManager.Instance.rateMePopup.isActiveAndEnabled);
        // The same settings instance is current again after the prompt closes.
        Assert.Same(settings, UIManager.Instance.CurrentOpenPopup);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThePromoButtonFollowsTheFetchedFlagAndItsPopupPaysTenGoldFishOnce()
    {
        var logs = new System.Collections.Generic.List<string>();
        Debug.Handler = (kind, message) => logs.Add(message);
        Game game = Start.NewGame();
        // AllObjects(true) includes inactive objects, so the button is found even when already
        // hidden.
        var fetch = Engine.AllObjects(true).First(o => o.name == "promoButton").GetComponent<FetchDataFromURL>();
        // The placeholder host does not answer: the button hides.
        for (var until = DateTime.Now.AddSeconds(20); fetch.gameObject.activeSelf && DateTime.Now < until;)
        {
            // Polls in 0.1-second steps for up to 20 real seconds until the failed fetch hides the
            // button.
            game.Execute("wait 0.1");
        }
        Assert.False(fetch.gameObject.activeSelf);

        // A config that shows it, then one that hides it, from a local server.
        using var server = new System.Net.HttpListener();
        // A random port between 20000 and 60000 on the loopback address.
        int port = new System.Random().Next(20000, 60000);
        server.Prefixes.Add($"http://127.0.0.1:{port}/");
        server.Start();
        // The first body has another key before the flag, so the flag must be found on its own
        // line; the second body hides the button.
        foreach (string body in new[] { "a=1\nshowPromoButton=true", "showPromoButton=false" })
        {
            fetch.url = $"http://127.0.0.1:{port}/";
            fetch.gameObject.SetActive(true);
            // Pointed at the local server and reactivated, the fetch runs again on Start.
            Engine.Send(fetch.gameObject, "Start");
            var request = server.GetContextAsync();
            // Up to five seconds for the request to arrive.
            Assert.True(request.Wait(5000));
            var context = request.Result;
            // Disposing the writer closes the response stream, which ends the reply.
            using (var writer = new StreamWriter(context.Response.OutputStream)) writer.Write(body);
            for (var until = DateTime.Now.AddSeconds(5); fetch.gameObject.activeSelf != body.EndsWith("true") && DateTime.Now < until;)
            {
                // Polls for up to five real seconds until the button matches the body's flag.
                game.Execute("wait 0.1");
            }
            // One more frame before the assertion.
            game.Execute("wait 0.1");
            Assert.Equal(body.EndsWith("true"), fetch.gameObject.activeSelf);
            if (body.EndsWith("true"))
            {
                game.Execute("press promoButton");
                Assert.Equal("Try our other game and get 10 goldfish!", Start.Text("idleAnimalsPopup/rewardText"));
                game.Execute("press idleAnimalsPopup/buttonTransform");
                game.Execute("press promoButton");
                game.Execute("press idleAnimalsPopup/buttonTransform");
                // Two presses of the popup pay 10 gold fish once, yet the store link opens both
                // times.
                Assert.Equal(10, GM.GoldFish);
                Assert.Equal(2, logs.Count(l => l == "OpenURL https://play.google.com/store/apps/details?id=com.example.idleanimals"));
                // The popup closes after its button.
                Assert.False(UIManager.Instance.idleAnimalsPopup.isActiveAndEnabled);
            }
        }
        Assert.Empty(Engine.Exceptions);
    }
}
