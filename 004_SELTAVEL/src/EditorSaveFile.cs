using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A save kept as an asset: the new-game template, or a save copied in the editor. Get hands
    /// out a deep copy, so a game never changes the asset.
    /// </summary>
    public class EditorSaveFile : ScriptableObject
    {
        [SerializeField] private List<SaveFileCategory> categories = new List<SaveFileCategory>();

        public SaveFile Get()
        {
            return get_Copy(new SaveFile(categories));
        }

        public void Do_Save(SaveFile saveFile)
        {
            categories = new List<SaveFileCategory>(get_Copy(saveFile).Get_Categories());
        }

        private static SaveFile get_Copy(SaveFile saveFile)
        {
            return SaveFile.Do_DeserializeFromBytes(SaveFile.Do_SerializeToBytes(saveFile));
        }
    }
}
