/*
 * Checks that game data saved through SaveManager with its binary save/load loads back intact,
 * both directly and across quits and restarts of the harness game. Each test points saving at a
 * fresh temporary folder, so no other test's save is read.
 */
using System.IO;
using ClickerFishing.Data;
using ClickerFishing.Systems;
using ClickerFishing.Systems.SaveLoad;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void SavedGameDataLoadsBackUnderItsSaveName()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        var saves = new SaveManager(new BinaryFormatterSaveLoad<GameData>());
        // Nothing is saved yet in the new folder.
        Assert.False(saves.DoesSaveExist("GameData"));

        saves.Save(new GameData { fish = 12345.5m, goldFish = 7, lake = 3, lakeData = new LakeData { highestWaterSlotCount = 9 } }, "GameData");

        // Saved under "GameData" and found through GetSaveName, so the two names must agree.
        Assert.True(saves.DoesSaveExist(saves.GetSaveName()));
        GameData loaded = saves.Load(saves.GetSaveName());
        Assert.Equal(12345.5m, loaded.fish);
        Assert.Equal(7, loaded.goldFish);
        Assert.Equal(3, loaded.lake);
        Assert.Equal(9, loaded.lakeData.highestWaterSlotCount);
    }

    [Fact]
    public void AQuitWhileTheFishCountUpSavesThemAllAndALoadGivesBackExactlyTheSaved()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        Host.Game first = Start.NewGame(data);
        Globals.Instance.GameManager.AddFish(999999999);
        first.Execute("quit");
        // Had this quit saved the partly counted-up fish, the third start would read less than
        // 999,999,999.
        Start.NewGame(data).Execute("quit"); // before the load's count is done

        Start.NewGame(data);
        // One second of frames before both the live count and the saved data are read.
        Engine.Run(1);
        Assert.Equal(999999999m, Globals.Instance.GameManager.GetFishCollected());
        Assert.Equal(999999999m, Global.Instance.CurrentGameData.fish);
    }
}
