using System.IO;
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, on its own save folder.
public static class Start
{
    public static Game NewGame(string data = null)
    {
        data ??= Directory.CreateTempSubdirectory().FullName;
        Random.InitState(1); // the game's rolls repeat whatever test ran before
        return new Game(data, TextWriter.Null);
    }

    // A saved game whose player accepted the terms and reached the given tutorial step (playing there is the
    // tutorial's job, far too long for other tests), started again.
    public static Game Played(TutorialManager.TutorialStateType state = TutorialManager.TutorialStateType.Finished, string data = null)
    {
        data ??= Directory.CreateTempSubdirectory().FullName;
        Game first = NewGame(data);
        first.Execute("press acceptToggle");
        first.Execute("press acceptButton");
        Global.Instance.CurrentGameData.tutorialState = state;
        first.Execute("quit");
        return NewGame(data);
    }

    public static string Text(string path) => Game.Find(path).GetComponent<TMPro.TMP_Text>().text;
}

public class StartTests
{
    [Fact]
    public void ASecondStartShowsTheFishTheFirstSaved()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        Game first = Start.NewGame(data);
        first.Execute("tap");
        first.Execute("tap");
        first.Execute("tap");
        first.Execute("quit");

        Start.NewGame(data);
        Engine.Run(0.5f);

        Assert.Equal("3", ClickerFishing.UI.UIManager.Instance.fishCollectedText.text);
        Assert.Empty(Engine.Exceptions);
    }
}
