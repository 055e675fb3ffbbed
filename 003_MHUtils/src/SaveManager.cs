using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace MHUtils
{
    /// <summary>
    /// Saves, loads, checks and deletes named files under Application.persistentDataPath. Data is written as
    /// JSON; a string is written as its plain text, so raw text reads back unchanged.
    /// </summary>
    public static class SaveManager
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        public static void Do_Save<T>(string fileName, T data)
        {
            string text = data is string raw ? raw : JsonConvert.SerializeObject(data, Formatting.Indented, settings);
            File.WriteAllText(get_Path(fileName), text);
        }

        /// <summary>
        /// Leaves data as it was when the file is missing or holds nothing; returns whether it was read.
        /// </summary>
        public static bool Do_Load<T>(string fileName, ref T data)
        {
            if (!Get_HasSaveFile(fileName))
                return false;

            T loaded = JsonConvert.DeserializeObject<T>(File.ReadAllText(get_Path(fileName)), settings);
            if (loaded == null)
                return false;

            data = loaded;
            return true;
        }

        /// <summary>
        /// The file's plain text, or null when it is missing.
        /// </summary>
        public static bool Do_Load(string fileName, out string raw)
        {
            raw = Get_HasSaveFile(fileName) ? File.ReadAllText(get_Path(fileName)) : null;
            return raw != null;
        }

        public static bool Get_HasSaveFile(string fileName) => File.Exists(get_Path(fileName));

        public static void Do_DeleteFile(string fileName)
        {
            if (Get_HasSaveFile(fileName))
                File.Delete(get_Path(fileName));
        }

        private static string get_Path(string fileName) => Path.Combine(Application.persistentDataPath, fileName);
    }
}
