/*
 * Saveable state: load, save, delete, and read or write through streams.
 */
using System.IO;

public interface ISaveData
{
    void Load();
    void Save();
    void Read(StreamReader reader);
    void Write(StreamWriter writer);
    void Delete();
}
