/*
 * Plays the main view through the host's commands on new or post-tutorial games. It checks
 * tapping, passive income, number and time formatting, view switching, falling asleep and the
 * double-income boost through singletons and HUD texts. PlaceTrap is the shared setup for the
 * income tests: it buys a trap on the lake's first tile and, unless told otherwise, returns to the
 * main view.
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

// Issue 4: the main view's jobs, played through the host's commands.
public class MainViewTests
{
    static GameManager Fish => Globals.Instance.GameManager;

    // Clears the lake's first (free) tile and drops a fish trap on it, then goes back to the main view.
    static void PlaceTrap(Game game, bool back = true)
    {
        Fish.AddFish(50); // the trap's price, given rather than tapped
        game.Execute("press Main Camera/lakeButton");
        game.Execute("wait 5");
        // In row-major order the first land tile is the free one, so buying it costs nothing.
        GridSlot land = Globals.Instance.GridManager.slots.Cast<GridSlot>().First(s => s.type == GridManager.SlotType.Land);
        game.Execute("press " + land.name);
        game.Execute("press landTileInfoWindow/purchaseButton");
        game.Execute("drag inventory/items[1] " + land.name);
        // With back false the caller stays in the lake view, so the HUD can be checked right after
        // the purchase.
        if (back)
        {
            game.Execute("press Main Camera/mainButton");
            game.Execute("wait 5");
        }
    }


    [Fact]
    public void TapsCatchFishWithFloatingTextBobberJumpAndTapSound()
    {
        Game game = Start.NewGame();
        // Each tap catches 1 fish, so three taps on a new game read "3".
        game.Execute("tap");
        game.Execute("tap");
        game.Execute("tap");
        game.Execute("wait 0.2");

        Assert.Equal("3", Start.Text("fishCollectedText"));
        Assert.Contains(Object.FindObjectsOfType<FloatingText>(), t => t.GetComponent<TMPro.TMP_Text>().text.Contains("+1"));
        FishingRod rod = Globals.Instance.Player.FishingRod;
        Assert.Equal("bobber_jump", rod.GetComponentInChildren<Bobber>().GetComponent<Animator>().currentStateName);
        Assert.Equal("sfx_tap", rod.GetComponent<AudioSource>().clip.name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ToolsAndAutorodsPayEverySecondAndTheHudShowsAndPulsesTheRates()
    {
        Game game = Start.Played();
        PlaceTrap(game, back: false);
        // Just after the trap is bought, the fish-per-second text is tinted rather than white.
        game.Execute("wait 0.1");
        Assert.NotEqual(Color.white, Game.Find("fishPerSecondText").GetComponent<TMPro.TMP_Text>().color);
        game.Execute("press Main Camera/mainButton");
        game.Execute("wait 5");
        Assert.Equal("1", Start.Text("fishPerSecondText"));
        Assert.Equal("x1.0", Start.Text("fishPerSecMultiplierText"));
        decimal before = Fish.GetFishCollected();
        game.Execute("wait 10");
        // The trap alone pays 1 fish per second, so ten seconds add exactly 10.
        Assert.Equal(10, Fish.GetFishCollected() - before);

        Fish.AddFish(100); // the autorod's price
        game.Execute("press Main Camera/perkButton");
        game.Execute("wait 5");
        // The first upgrade button in the perk view buys an autorod.
        game.Execute("press upgradeButtons[0]/_purchaseButton");
        Assert.Single(Globals.Instance.Player.Autorods);
        before = Fish.GetFishCollected();
        game.Execute("wait 10");
        // The autorod pays on top of the trap's 10, so the gain exceeds 10.
        Assert.True(Fish.GetFishCollected() - before > 10);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void CountersReadBigAmountsWithSuffixesAndTimesInUnits()
    {
        Game game = Start.NewGame();
        Fish.AddFish(1234567); // given rather than tapped
        game.Execute("wait 1");
        Assert.Equal("1.23M", Start.Text("fishCollectedText"));
        Assert.Equal("999", NumberFormatter.FormatNumber(999m));
        // 98,765,432,109 reads "98.76B", not "98.77B", so the extra digits are cut rather than
        // rounded.
        Assert.Equal("98.76B", NumberFormatter.FormatNumber(98765432109m));
        Assert.Equal(("1.23B", "1.50T"), (NumberFormatter.FormatNumber(1234567890f), NumberFormatter.FormatNumber(1.5e12f)));
        // 93784 seconds is 86400 + 7200 + 180 + 4, which reads 1d 2h 3m 4s.
        Assert.Equal("1d 2h 3m 4s", NumberFormatter.FormatTimeLeft(93784, 4));
        Assert.Equal("2m 5s", NumberFormatter.FormatTimeLeft(125, 2));
        // Less than a second left reads "-".
        Assert.Equal("-", NumberFormatter.FormatTimeLeft(0.5f));
    }

    [Fact]
    public void ViewButtonsMoveTheCameraSwapTapAreasAndPanelsAndEscapeClosesThePopup()
    {
        Game game = Start.Played();
        CameraMovement camera = Globals.Instance.CameraMovement;
        InputManager input = Globals.Instance.InputManager;
        UIManager ui = UIManager.Instance;

        game.Execute("press Main Camera/lakeButton");
        game.Execute("wait 5");
        // After each five-second wait the camera must be within 0.01 of that view's position.
        Assert.True((camera.contraptionViewPosition - camera.transform.position).magnitude < 0.01f);
        Assert.True(input.lakeTapArea.gameObject.activeSelf);
        Assert.False(input.mainTapArea.gameObject.activeSelf);
        Assert.True(ui.contraptionPanel.gameObject.activeSelf);
        Assert.False(ui.mainPanel.gameObject.activeSelf);

        game.Execute("press Main Camera/perkButton");
        game.Execute("wait 5");
        Assert.True((camera.upgradeViewPosition - camera.transform.position).magnitude < 0.01f);
        Assert.False(input.lakeTapArea.gameObject.activeSelf);
        Assert.True(ui.upgradePanel.gameObject.activeSelf);
        Assert.False(ui.contraptionPanel.gameObject.activeSelf);

        game.Execute("press Main Camera/mainButton");
        game.Execute("wait 5");
        Assert.True((camera.mainViewPosition - camera.transform.position).magnitude < 0.01f);
        Assert.True(input.mainTapArea.gameObject.activeSelf);
        Assert.True(ui.mainPanel.gameObject.activeSelf);
        Assert.False(ui.upgradePanel.gameObject.activeSelf);

        game.Execute("press settingsButton");
        Assert.Same(ui.hud.settings, ui.CurrentOpenPopup);
        // Escape closes the open popup and clears CurrentOpenPopup.
        game.Execute("key Escape");
        Assert.False(ui.hud.settings.gameObject.activeSelf);
        Assert.Null(ui.CurrentOpenPopup);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ThePlayerFallsAsleepWhenIdleAndWakesOnTheNextTap()
    {
        Game game = Start.Played();
        Player player = Globals.Instance.Player;
        PlayerStateManager states = player.GetComponentInChildren<PlayerStateManager>();
        game.Execute("tap");
        // One second short of the idle limit, the player is still idle.
        game.Execute("wait " + (player.timeToFallAsleep - 1));
        Assert.Equal(PlayerStateManager.StateType.Idle, states.CurrentState);

        // Four more seconds put the player three seconds past the limit, so they are asleep.
        game.Execute("wait 4");
        Assert.Equal(PlayerStateManager.StateType.Sleeping, states.CurrentState);
        Assert.True(player._zParticles.gameObject.activeSelf);
        Assert.Contains(player.GetAnimator().GetInteger("animState"), new[] { 1, 4 });

        game.Execute("tap");
        Assert.Equal(PlayerStateManager.StateType.Idle, states.CurrentState);
        Assert.False(player._zParticles.gameObject.activeSelf);
        // One tap wakes the player, hides the Z particles and sets animState back to 0.
        Assert.Equal(0, player.GetAnimator().GetInteger("animState"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void DoubleIncomePaysTheDoubledFishPerSecondTheHudShows()
    {
        Game game = Start.Played();
        PlaceTrap(game);
        // The boost as the starter bundle or a saved boost turns it on.
        Globals.Instance.EventManager.EventTimers.ActivateBoost(ClickerFishing.Shop.Shop.BoostType.DoubleIncome1, 600);
        game.Execute("wait 1");
        // The trap's 1 fish per second shows as 2, and over ten seconds it pays 20.
        Assert.Equal("2", Start.Text("fishPerSecondText"));
        decimal before = Fish.GetFishCollected();
        game.Execute("wait 10");
        Assert.Equal(20, Fish.GetFishCollected() - before);
    }
}
