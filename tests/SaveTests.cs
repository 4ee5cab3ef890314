using System.IO;
using ClickerFishing.Data;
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
        Assert.False(saves.DoesSaveExist("GameData"));

        saves.Save(new GameData { fish = 12345.5m, goldFish = 7, lake = 3, lakeData = new LakeData { highestWaterSlotCount = 9 } }, "GameData");

        Assert.True(saves.DoesSaveExist(saves.GetSaveName()));
        GameData loaded = saves.Load(saves.GetSaveName());
        Assert.Equal(12345.5m, loaded.fish);
        Assert.Equal(7, loaded.goldFish);
        Assert.Equal(3, loaded.lake);
        Assert.Equal(9, loaded.lakeData.highestWaterSlotCount);
    }
}
