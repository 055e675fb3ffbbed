using System.Collections.Generic;
using System.IO;
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Loads the localization tables named by the newest index: the one shipped in StreamingAssets,
    /// the one saved from an earlier download, or (when asked) a newer one from the download server,
    /// whose tables are then saved for later starts. Each table is a .csv file with one row per
    /// key, columns split by ';': the key, then the text per language.
    /// </summary>
    public static class LocalizationManager
    {
        private const string onlineFolderUrl = "https://downloads.example/localization/";
        /// <summary>
        /// Column 0 holds the key, column 1 the Dutch text.
        /// </summary>
        private const int languageColumn = 1;

        private static Dictionary<string, LocalizationFile> files = new Dictionary<string, LocalizationFile>();

        public static bool IsLoaded { get; private set; }
        public static int Version { get; private set; } = -1;

        /// <summary>
        /// Loads every table of the newest index. With checkOnline the download server is asked
        /// first; a failed download keeps the saved or shipped tables.
        /// </summary>
        public static async Awaitable Do_LoadLocalization(bool checkOnline = false)
        {
            LocalizationIndex streamingIndex = await LocalizationIndex.Get_Index_StreamingAssets();
            LocalizationIndex savedIndex = LocalizationIndex.Get_Index_Saved();

            if (checkOnline)
            {
                LocalizationIndex onlineIndex = await LocalizationIndex.Get_Index_Online();
                if (onlineIndex.Version > Mathf.Max(savedIndex.Version, streamingIndex.Version)
                    && await do_DownloadFiles(onlineIndex))
                {
                    savedIndex = onlineIndex;
                }
            }

            Dictionary<string, LocalizationFile> loaded = new Dictionary<string, LocalizationFile>();
            if (savedIndex.Version > streamingIndex.Version)
            {
                foreach (string fileName in savedIndex.Get_FileNames())
                {
                    if (SaveManager.Do_Load(get_SavedFileName(fileName), out string raw))
                        loaded[fileName] = Get_File(fileName, raw);
                }
                Version = savedIndex.Version;
            }

            // Shipped tables fill in whatever the saved index did not bring.
            string[] fileNames = streamingIndex.Get_FileNames();
            string[] paths = streamingIndex.Get_LocalizationPaths();
            for (int i = 0; i < fileNames.Length; i++)
            {
                if (loaded.ContainsKey(fileNames[i]) || !File.Exists(paths[i]))
                    continue;
                loaded[fileNames[i]] = Get_File(fileNames[i], File.ReadAllText(paths[i]));
            }
            if (Version < streamingIndex.Version)
                Version = streamingIndex.Version;

            files = loaded;
            IsLoaded = true;
            Debug.Log($"Localization loaded: version {Version}, {files.Count} files");
        }

        /// <summary>
        /// False when the table is not loaded or has no such key.
        /// </summary>
        public static bool Get_Text(string fileName, string key, out string text)
        {
            text = null;
            if (fileName == null || !files.TryGetValue(fileName, out LocalizationFile file))
                return false;
            return file.Get_Text(languageColumn, key, out text);
        }

        /// <summary>
        /// Reads the text that LocalizationFile.Get_RawText writes: rows split by newlines, columns
        /// by ';'. Empty lines are skipped and short rows padded with empty fields.
        /// </summary>
        public static LocalizationFile Get_File(string fileName, string raw)
        {
            List<string[]> rows = new List<string[]>();
            int columns = 0;
            foreach (string line in raw.Replace("\r", "").Split('\n'))
            {
                if (string.IsNullOrWhiteSpace(line))
                    continue;
                string[] row = line.Split(';');
                rows.Add(row);
                columns = Mathf.Max(columns, row.Length);
            }

            string[,] table = new string[columns, rows.Count];
            for (int r = 0; r < rows.Count; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    table[c, r] = c < rows[r].Length ? rows[r][c].Replace("\\n", "\n") : string.Empty;
                }
            }

            return new LocalizationFile(fileName, table);
        }

        private static async Awaitable<bool> do_DownloadFiles(LocalizationIndex index)
        {
            Dictionary<string, string> downloaded = new Dictionary<string, string>();
            foreach (string fileName in index.Get_FileNames())
            {
                string raw = await Awaitables.Do_Download($"{onlineFolderUrl}{fileName}.csv");
                if (string.IsNullOrEmpty(raw))
                {
                    Debug.Log($"Localization download failed: {fileName}");
                    return false;
                }
                downloaded[fileName] = raw;
            }

            // Saved only when every table arrived, so the saved index never names a missing table.
            foreach (KeyValuePair<string, string> pair in downloaded)
            {
                SaveManager.Do_Save(get_SavedFileName(pair.Key), pair.Value);
            }
            SaveManager.Do_Save(LocalizationIndex.indexFileName, JsonUtility.ToJson(index));
            return true;
        }

        private static string get_SavedFileName(string fileName)
        {
            return $"{fileName}.csv";
        }
    }
}
