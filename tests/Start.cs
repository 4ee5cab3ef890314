using System.IO;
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
        return new Game(data, TextWriter.Null);
    }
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
