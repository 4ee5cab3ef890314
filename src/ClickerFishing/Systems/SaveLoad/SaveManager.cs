/*
 * Passes GameData saving, loading and existence checks to the ISaveLoad implementation it is
 * given, and adds GetSaveName, which finds a save name by scanning the persistent data folder.
 */
using ClickerFishing.Data;
using System.IO;
using UnityEngine;

namespace ClickerFishing.Systems.SaveLoad
{
    public class SaveManager
    {
        private readonly ISaveLoad<GameData> _saveLoad;

        public SaveManager(ISaveLoad<GameData> saveLoad)
        {
            _saveLoad = saveLoad;
        }

        public string FileExtension => _saveLoad.FileExtension;

        public void Save(GameData data, string saveFileName)
        {
            _saveLoad.Save(data, saveFileName);
        }

        public GameData Load(string fileName)
        {
            return _saveLoad.Load(fileName);
        }

        public bool DoesSaveExist(string fileName)
        {
            return _saveLoad.DoesSaveExist(fileName);
        }

        /// <summary>
        /// Lists every file matching *.dat (the injected extension), removes each occurrence of the
        /// extension from its name and keeps the last one listed, or returns an empty string when
        /// nothing matches. With only GameData.dat present it returns "GameData".
        /// </summary>
        public string GetSaveName()
        {
            string saveName = string.Empty;
            DirectoryInfo info = new DirectoryInfo(Application.persistentDataPath);
            FileInfo[] fileInfo = info.GetFiles("*" + FileExtension);

            foreach (FileInfo file in fileInfo)
            {
                string temp = file.Name;
                temp = temp.Replace(FileExtension, string.Empty);
                saveName = temp;
            }

            return saveName;
        }
    }
}
