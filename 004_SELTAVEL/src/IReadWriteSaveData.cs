/*
 * Reads and writes SaveFileData with bool success results, optionally under a given key.
 */
namespace SELTAVEL
{
    public interface IReadWriteSaveData
    {
        bool Do_ReadData(SaveFileData saveData);

        bool Do_WriteData(out SaveFileData saveData);

        bool Do_WriteData(string dataKey, out SaveFileData saveData);
        
        string Get_DataKey();
    }
}
