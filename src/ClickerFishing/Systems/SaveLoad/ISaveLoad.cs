/*
 * A contract for a serializer that saves a T under a file name, loads it back and checks whether
 * it exists.
 */
namespace ClickerFishing.Systems.SaveLoad
{
    public interface ISaveLoad<T>
    {
        string FileExtension { get; }
        void Save(T objectToSave, string fileName);
        T Load(string fileName);
        bool DoesSaveExist(string fileName);
    }
}
