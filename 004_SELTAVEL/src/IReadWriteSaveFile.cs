/*
 * Contract for saving to and loading from a SaveFile, with an integer load index and a completion
 * callback.
 */
using System;

namespace SELTAVEL
{
    public interface IReadWriteSaveFile
    {
        int Get_LoadIndex();
        void Do_SaveData(SaveFile saveFile);
        void Do_LoadData(SaveFile saveFile, Action onComplete);
    }
}
