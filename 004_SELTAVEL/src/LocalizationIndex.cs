/*
 * Describes which localization CSV files exist and under what version number. It can load that
 * description from three sources: a web download, the StreamingAssets folder, or a previously
 * saved copy read through SaveManager. When a source yields nothing, its loader falls back to the
 * Null instance, so callers get an object instead of null and can spot a missing index by its
 * version of -1. File names in the index are turned into StreamingAssets paths by appending the
 * .csv extension.
 */
using System;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    [Serializable] public class LocalizationIndex 
    {
        public const string indexFileName = "LocalizationIndex.txt";

        [SerializeField] private int version;
        [SerializeField] private System.Collections.Generic.List<string> localizationFileNames;
        
        public int Version => version;
        /// <summary>
        /// Builds a fresh instance on every access, with version -1 and an empty name list, so
        /// changing one copy never affects another.
        /// </summary>
        public static LocalizationIndex Null => new LocalizationIndex() {version = -1, localizationFileNames = new System.Collections.Generic.List<string>()};

        public string[] Get_FileNames()
        {
            return localizationFileNames.ToArray();
        }
        
        public string[] Get_LocalizationPaths()
        {
            string[] paths = new string[localizationFileNames.Count];
            for (int i = 0; i < paths.Length; i++)
            {
                paths[i] = Get_Path(localizationFileNames[i]);
            }

            return paths;
        }

        public static string Get_Path(string fileName)
        {
            // Example: fileName "English" becomes the StreamingAssets folder path followed by
            // /English.csv, so names must be given without an extension.
            return $"{Application.streamingAssetsPath}/{fileName}.csv";
        }

        public static async Awaitable<LocalizationIndex> Get_Index_Online()
        {
            const string indexUrl = "https://downloads.example/localization/LocalizationIndex.txt";
            
            LocalizationIndex index = await Awaitables.Do_Download<LocalizationIndex>(indexUrl, 5f);
            if (index == null)
            {
                Debug.Log("Online index is null");
                index = Null;
            }

            return index;
        }

        public static async Awaitable<LocalizationIndex> Get_Index_StreamingAssets()
        {
            // Load in StreamingIndex
            LocalizationIndex index = await Awaitables.Do_DownloadFromStreamingAssets<LocalizationIndex>(indexFileName);
            if (index == null)
            {
                Debug.LogError("StreamingAssets index is null");
                index = Null;
            }

            return index;
        }
        
        public static LocalizationIndex Get_Index_Saved()
        {
            LocalizationIndex savedIndex = null;
            // The raw text is parsed as JSON only when it is non-empty; an empty or missing save
            // falls through to Null.
            SaveManager.Do_Load(indexFileName, out string indexRaw);
            if (!string.IsNullOrEmpty(indexRaw))
            {
                savedIndex = JsonUtility.FromJson<LocalizationIndex>(indexRaw);
            }

            if (savedIndex == null)
            {
                Debug.Log("Saved index is null");
                savedIndex = LocalizationIndex.Null;
            }

            return savedIndex;
        }

        private static string get_Path()
        {
            return get_StreamingAssetsPath(indexFileName);
        }

        private static string get_StreamingAssetsPath(string fileName)
        {
            return $"{Application.streamingAssetsPath}/{fileName}";
        }
    }
}
