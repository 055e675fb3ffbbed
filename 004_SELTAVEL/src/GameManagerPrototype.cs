/*
 * After localization loads, reads the local save named "prototypesave" if it exists, and otherwise
 * starts a new game. It loads the save fully simulated and starts the day cycle. Saving writes a
 * fresh snapshot under the same name, and an inspector button deletes it.
 */
using System;
using MHUtils;
using NaughtyAttributes;
using UnityEngine;

namespace SELTAVEL {
    public class GameManagerPrototype : GameManagerBase {
        const string fileName = "prototypesave";

        void Start() {
            do_Load();
        }

        public override void Do_SaveGameState() {
            var saveFile = do_CreateSaveFile();

            SaveManager.Do_Save(fileName, saveFile);
        }

        async void do_Load() {
            await LocalizationManager.Do_LoadLocalization();

            SaveFile saveFile = null;
            if (SaveManager.Get_HasSaveFile(fileName)) {
                SaveManager.Do_Load(fileName, ref saveFile);
            }

            do_LoadSaveFile(saveFile, LoadType.Simulated);

            do_StartSimulation();
        }

        [Button("Delete save")]
        void do_DeleteSave() {
            SaveManager.Do_DeleteFile(fileName);
        }
    }
}
