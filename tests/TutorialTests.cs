/*
 * Plays the tutorial through the host's text commands (tap, press, drag, key, wait, quit) and
 * checks the tutorial manager's current step, the text of the open popup and where the finger
 * sprite points. Restart tests give two games one temp save folder and quit the first, so the
 * second loads the step it saved. Each test ends by asserting that the engine recorded no
 * exceptions.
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
using static ClickerFishing.Tutorial.TutorialManager;

// Issue 9: the tutorial, played through the host's commands.
public class TutorialTests
{
    /// <summary>
    /// These properties look up the singletons on every access, so after a restart they read the
    /// newest game's objects.
    /// </summary>
    static TutorialManager Tutorial => Globals.Instance.GameManager.TutorialManager;
    static TutorialStateType State => Tutorial.currentStateType;
    static GridManager Grid => Globals.Instance.GridManager;
    static GameObject Inventory => UIManager.Instance.contraptionPanel.inventory.gameObject;

    // The message of the open tutorial text box or speech bubble, "" when none shows.
    static string Box => Object.FindObjectsOfType<TutorialPopup>().LastOrDefault()?.message.text ?? "";

    /// <summary>
    /// Slots come back in the order the grid collection enumerates them, so index 0 names the same
    /// tile in each game built on that grid.
    /// </summary>
    static GridSlot[] Slots(GridManager.SlotType type) => Grid.slots.Cast<GridSlot>().Where(s => s.type == type).ToArray();

    /// <summary>
    /// Commands run one at a time in the given order, and each can move the tutorial on before the
    /// next runs.
    /// </summary>
    static void Play(Game game, params string[] commands)
    {
        foreach (string command in commands)
        {
            game.Execute(command);
        }
    }

    /// <summary>
    /// The toggle is pressed before the button. Passing a folder lets a later game load this one's
    /// save.
    /// </summary>
    static Game Accepted(string data = null)
    {
        Game game = Start.NewGame(data);
        Play(game, "press acceptToggle", "press acceptButton");
        return game;
    }

    /// <summary>
    /// Pressing a tile opens its info window, and the purchase button there clears it; the game
    /// must hold enough fish for the price.
    /// </summary>
    static void Clear(Game game, GridSlot slot) => Play(game, "press " + slot.name, "press landTileInfoWindow/purchaseButton");

    [Fact]
    public void ANewGameAdvancesThroughItsFirstStepsOnThePlayersInput()
    {
        // Accepting the terms starts the tutorial at Tap10x, with its first description and the
        // finger shown.
        Game game = Accepted();
        Assert.Equal(TutorialStateType.Tap10x, State);
        Assert.Equal(Language.Get("Tutorial_Description_01"), Box);
        Assert.True(Tutorial.fingerSprite.gameObject.activeSelf);

        // Ten taps meet Tap10x's count and move the step to MoveToTools1.
        for (int i = 0; i < 10; i++)
        {
            game.Execute("tap");
        }
        Assert.Equal(TutorialStateType.MoveToTools1, State);

        // The 8 seconds of game time after the lake button passes before SelectTile is checked.
        Play(game, "press Main Camera/lakeButton", "wait 8");
        Assert.Equal(TutorialStateType.SelectTile, State);
        Assert.Equal(Language.Get("Tutorial_Description_03"), Box);
        Assert.False(Inventory.activeSelf); // its TutorialObjectEnabler waits for PurchaseHook

        // Closing the box puts the finger on the first land tile.
        game.Execute("key Space");
        // The finger has to lie within 0.5 units of the first land slot.
        GridSlot land = Slots(GridManager.SlotType.Land)[0];
        Assert.True(Vector3.Distance(Tutorial.fingerSprite.holder.position, land.transform.position) < 0.5f);

        // Closing the tile's window before clearing it goes back a step.
        Play(game, "press " + land.name, "press landTileInfoWindow/closeButton");
        Assert.Equal(TutorialStateType.SelectTile, State);

        Clear(game, land);
        Assert.Equal(TutorialStateType.PurchaseHook, State);
        Assert.True(Inventory.activeSelf);
        // The PurchaseHook popup is read only after 0.1 s of game time has passed.
        game.Execute("wait 0.1");
        Assert.Equal(Language.Get("Tutorial_Description_05"), Box);

        // Selecting the item opens its info panel, and the finger points at that panel's close button.
        ContraptionInfoPanel info = UIManager.Instance.contraptionPanel.contraptionInfoPanel;
        // The close button is moved to (4, 4, 0), so a finger found there must have followed the
        // button.
        info.closeButton.transform.position = new Vector3(4, 4, 0);
        Play(game, "key Space", "press inventory/items[0]");
        Assert.True(info.gameObject.activeSelf);
        Assert.True(Vector3.Distance(Tutorial.fingerSprite.holder.position, info.closeButton.transform.position) < 0.5f);
        game.Execute("press contraptionInfoPanel/closeButton");
        Assert.False(info.gameObject.activeSelf);

        // Dropping the item on the cleared tile ends PurchaseHook. The check below shows the saved
        // game data took the new step as well.
        game.Execute("drag inventory/items[0] " + land.name);
        Assert.Equal(TutorialStateType.MoveToMain1, State);
        Assert.Equal(TutorialStateType.MoveToMain1, Global.Instance.CurrentGameData.tutorialState);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ARestartResumesAtTheSavedStepWithItsObjectsShown()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        Game game = Accepted(data);
        for (int i = 0; i < 10; i++)
        {
            game.Execute("tap");
        }
        // Space closes the SelectTile box before the first land tile is cleared, as in the test
        // above.
        Play(game, "press Main Camera/lakeButton", "wait 8", "key Space");
        Clear(game, Slots(GridManager.SlotType.Land)[0]);
        game.Execute("quit");

        // The new game reads the same folder, so it resumes at PurchaseHook and not at Tap10x.
        game = Start.NewGame(data);
        Assert.Equal(TutorialStateType.PurchaseHook, State);
        Play(game, "press Main Camera/lakeButton", "wait 8");
        Assert.Equal(Language.Get("Tutorial_Description_05"), Box);
        Assert.True(Inventory.activeSelf); // its step was reached, so the enabler leaves it shown

        // Here the item goes onto the first shallow water slot, and the step still ends.
        Play(game, "key Space", "drag inventory/items[0] " + Slots(GridManager.SlotType.ShallowWater)[0].name);
        Assert.Equal(TutorialStateType.MoveToMain1, State);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALanguageSwitchReTranslatesTheOpenSpeechBubble()
    {
        Game game = Accepted();
        // Two Escapes close the language list and then the settings, and the 0.1 s wait gives the
        // bubble time to re-translate.
        Play(game, "press settingsButton", "press LanguagePressed", "press FI", "key Escape", "key Escape", "wait 0.1");

        Assert.Equal(LanguageCode.FI, Language.CurrentLanguage());
        Assert.Equal("Napauta vettä ja nappaa 10 kalaa!", Box);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AfterARestartWithoutTheRainbowItsStepGoesBackToLaunchingIt()
    {
        // The save holds RainbowEvent but no running rainbow, so after 0.1 s the step has dropped
        // back to ActivateTapEvent.
        Game game = Start.Played(TutorialStateType.RainbowEvent);
        game.Execute("wait 0.1");
        Assert.Equal(TutorialStateType.ActivateTapEvent, State);

        Play(game, "press tapEventButton", "wait 0.1");
        Assert.Equal(TutorialStateType.RainbowEvent, State);
        // After 40 s of game time the event is over, the step is ShowRainButton and the count of
        // gold fish is 10.
        game.Execute("wait 40");
        Assert.Equal(TutorialStateType.ShowRainButton, State);
        Assert.Equal(10, Globals.Instance.GameManager.GoldFish);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheLakePanelLeadsToTheNextLakeWhoseGoldTileIntroducesSparklingWater()
    {
        Game game = Start.Played(TutorialStateType.ChangeLake);
        Globals.Instance.GameManager.AddFish(5000); // the first lake's tiles, given rather than earned
        Play(game, "press Main Camera/lakeButton", "wait 8");
        foreach (GridSlot land in Slots(GridManager.SlotType.Land))
        {
            Clear(game, land);
        }
        // Back on the main view, the main panel's lake button opens the lake panel, and step 22's
        // text shows.
        Play(game, "press Main Camera/mainButton", "wait 8", "press mainPanel/lakeButton", "wait 0.1");
        Assert.Equal(Language.Get("Tutorial_Description_22"), Box);
        Assert.True(Tutorial.fingerSprite.gameObject.activeSelf);

        // The move button with 10 s of game time moves the player to lake 2.
        Play(game, "key Space", "press moveButton", "wait 10");
        Assert.Equal(2, Grid.currentLake);
        Assert.Equal(TutorialStateType.ShowTimeSkipButton, State);

        // Four land tiles, then the golden one as the fifth water tile: its text shows, and closing it ends the step.
        Globals.Instance.GameManager.AddFish(100000); // the second lake's tiles, given rather than earned
        Play(game, "press Main Camera/lakeButton", "wait 8");
        // Four land tiles are cleared first, so the golden tile is the fifth cleared tile.
        foreach (GridSlot land in Slots(GridManager.SlotType.Land).Take(4))
        {
            Clear(game, land);
        }
        GridSlot gold = Slots(GridManager.SlotType.GoldenLand)[0];
        Clear(game, gold);
        // Clearing pressed purchase once. After 60 s of game time the golden tile takes a second
        // purchase, and then its text shows.
        Play(game, "wait 60", "press landTileInfoWindow/purchaseButton", "wait 0.1");
        Assert.Equal(Language.Get("Tutorial_Description_23"), Box);
        Assert.Equal(TutorialStateType.ShowTimeSkipButton, State);

        Play(game, "key Space", "wait 0.2");
        Assert.Equal(TutorialStateType.TimeSkip, State);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheTimeSkipStepEndsAtOnceWhenTimeSkipAndSparklingWaterWereIntroducedBefore()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        Game game = Start.Played(TutorialStateType.TimeSkip, data);
        (Tutorial.TimeSkipIntroduced, Tutorial.SparklingIntroduced) = (true, true);
        game.Execute("quit");
        // The first game saved both flags on quit, so within 0.2 s the new game has already left
        // TimeSkip.
        Start.NewGame(data).Execute("wait 0.2");
        Assert.NotEqual(TutorialStateType.TimeSkip, State);
        Assert.Empty(Engine.Exceptions);
    }
}
