/*
 * Stores one object per file under Application.persistentDataPath using .NET's BinaryFormatter,
 * naming the file from the caller's file name plus a .dat extension.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ClickerFishing.Systems.SaveLoad
{
    public class BinaryFormatterSaveLoad<T> : ISaveLoad<T> 
        where T : class
    {
        public string FileExtension => ".dat";

        public string GetSaveFilePath(string fileName)
        {
            // For fileName "GameData" this gives persistentDataPath/GameData.dat, because the
            // extension is appended after Path.Combine.
            return Path.Combine(Application.persistentDataPath, fileName) + FileExtension;
        }

        public bool DoesSaveExist(string fileName)
        {
            return File.Exists(GetSaveFilePath(fileName));
        }

        /// <summary>
        /// Returns null when the file is missing; a file holding a different type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public T Load(string fileName)
        {
            if (DoesSaveExist(fileName))
            {
                byte[] data = File.ReadAllBytes(GetSaveFilePath(fileName));
                BinaryFormatter serializer = new BinaryFormatter();

                using(MemoryStream memoryStream = new MemoryStream(data))
                {
                    return (T)serializer.Deserialize(memoryStream);
                }
            }

            return null;
        }

        public void Save(T objectToSave, string fileName)
        {
            BinaryFormatter serializer = new BinaryFormatter();

            // Serializing into memory first means the file is written in a single WriteAllBytes
            // call, and a serialization error leaves the existing file untouched.
            using(MemoryStream memoryStream = new MemoryStream())
            {
                serializer.Serialize(memoryStream, objectToSave);
                File.WriteAllBytes(GetSaveFilePath(fileName), memoryStream.ToArray());
            }
        }
    }
}
