// Stand-in for the DataCraft client library's engine part (Telrevia.DataCraft.Unity: the static DataCraft calls) and
// for the DataCraft server (Telrevia.DataCraft.Unity.Api.DataCraftServer), which runs in-process on a folder:
//   DATACRAFT_DATA_PATH  the server's folder (default: <persistentDataPath>/DataCraft). A folder that is named but
//                        missing counts as an unreachable server (DataCraftConnectionException).
//   DATACRAFT_SEED_PATH  a folder copied into the data folder when that holds no users.json yet (default: the
//                        stand-in's own seed, stubs/DataCraft/Seed: a student and a docent, lessons named as the
//                        game's lesson unlocks, and two rounds the student handed in, not judged yet).
// A teacher's judgement is the server's part: Do_JudgeLatestRound, run as `dotnet run --project stubs/DataCraft --
// judge USER SCORE [LESSON]` (see Judge.cs).
// Layout: users.json ([{UserName, Password, DisplayName, ScopeId, IsGlobalAdmin}]), nodes/<TypeName>/<Id>.json,
// files/<FileId> (uploaded bytes), device/<code>.txt (device-flow codes: empty until approved, then the user name).
#pragma warning disable CS1998
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telrevia.DataCraft.Lib;
using Telrevia.DataCraft.Lib.Interfaces;
using Telrevia.DataCraft.Lib.Models;
using Telrevia.DataCraft.Unity.Api;
using UnityEngine;

namespace Telrevia.DataCraft.Unity
{
    /// <summary> The calls the game makes on DataCraft, for the signed-in user (DCLib.Instance). </summary>
    public static class DataCraft
    {
        /// <summary> A new node owned by the signed-in user, with a fresh AppIdentifier; not saved yet. </summary>
        public static T CreateUserNode<T>() where T : NodeModel, new()
        {
            return new T { AppIdentifier = Guid.NewGuid().ToString("N"), ScopeId = DCLib.Instance.DefaultUserScopeId };
        }

        /// <summary> Creates the node on the server now; refused if it exists already. </summary>
        public static async Awaitable ImmediateSaveNewNodeAsync(NodeModel node)
        {
            DataCraftServer.Do_SaveNode(DCLib.Instance.AccessToken, node, true);
        }

        /// <summary> Creates or updates the node. </summary>
        public static async Awaitable SaveNodeAsync(NodeModel node)
        {
            DataCraftServer.Do_SaveNode(DCLib.Instance.AccessToken, node, false);
        }

        /// <summary> The nodes of type T the user may see: shared ones and its own (every one with BrowseAllAsGlobalAdmin). </summary>
        public static async Awaitable<List<T>> GetNodesAsync<T>(Action<INodeQuery> query = null) where T : NodeModel
        {
            NodeQuery q = new NodeQuery();
            query?.Invoke(q);
            return DataCraftServer.Get_Nodes<T>(DCLib.Instance.AccessToken, q.browseAll);
        }

        class NodeQuery : INodeQuery
        {
            public bool browseAll;
            public void BrowseAllAsGlobalAdmin() => browseAll = true;
        }
    }
}

namespace Telrevia.DataCraft.Unity.Api
{
    /// <summary> The server could not be reached (its folder is missing). </summary>
    public class DataCraftConnectionException : Exception
    {
        public DataCraftConnectionException(string message) : base(message) { }
    }

    /// <summary> The server refused the request (not signed in, wrong owner, not an admin...). </summary>
    public class DataCraftRefusedException : Exception
    {
        public DataCraftRefusedException(string message) : base(message) { }
    }

    /// <summary> The server stand-in: users, nodes and files in a folder. </summary>
    public static class DataCraftServer
    {
        public const string dataPathSetting = "DATACRAFT_DATA_PATH";
        public const string seedPathSetting = "DATACRAFT_SEED_PATH";
        /// <summary> The page where a device-flow code is entered. </summary>
        public const string deviceUrl = "https://auth.datacraft.example/device";

        public class UserRecord
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            public string DisplayName { get; set; }
            public string ScopeId { get; set; }
            public bool IsGlobalAdmin { get; set; }
        }

        static readonly Dictionary<string, UserRecord> sessions = new Dictionary<string, UserRecord>();
        static readonly object fileLock = new object();

        public static string Get_DataPath()
        {
            string path = Environment.GetEnvironmentVariable(dataPathSetting);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Application.persistentDataPath, "DataCraft");
                Directory.CreateDirectory(path);
            }
            if (!Directory.Exists(path)) throw new DataCraftConnectionException("DataCraft server not reachable: " + path);

            string seed = Environment.GetEnvironmentVariable(seedPathSetting) ?? Path.Combine(Application.projectRoot, "stubs", "DataCraft", "Seed");
            if (!string.IsNullOrEmpty(seed) && Directory.Exists(seed) && !File.Exists(Path.Combine(path, "users.json")))
                do_Copy(seed, path);
            return path;
        }

        // Sign-in
        /// <summary> An access token for the user, or null when the name or password is wrong. </summary>
        public static string Get_PasswordGrant(string userName, string password)
        {
            UserRecord user = get_Users().FirstOrDefault(u => string.Equals(u.UserName, userName?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (user == null || user.Password != password) return null;
            return do_OpenSession(user);
        }

        /// <summary> Starts a device-flow login: the user enters the code at deviceUrl. </summary>
        public static string Do_RequestDeviceCode()
        {
            string code = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            string folder = Path.Combine(Get_DataPath(), "device");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, code + ".txt"), string.Empty);
            return code;
        }

        /// <summary> What the device page does when the user signs in there with the code; false when refused. </summary>
        public static bool Do_ApproveDeviceCode(string code, string userName, string password)
        {
            string file = Path.Combine(Get_DataPath(), "device", code + ".txt");
            UserRecord user = get_Users().FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));
            if (!File.Exists(file) || user == null || user.Password != password) return false;
            File.WriteAllText(file, user.UserName);
            return true;
        }

        /// <summary> The token once the code is approved (the code is then used up), null while pending; refused for an unknown code. </summary>
        public static string Get_DeviceToken(string code)
        {
            string file = Path.Combine(Get_DataPath(), "device", code + ".txt");
            if (!File.Exists(file)) throw new DataCraftRefusedException("Unknown or expired device code");
            string userName = File.ReadAllText(file).Trim();
            if (userName.Length == 0) return null;
            File.Delete(file);
            return do_OpenSession(get_Users().First(u => u.UserName == userName));
        }

        public static UserRecord Get_User(string accessToken)
        {
            lock (sessions)
                if (accessToken != null && sessions.TryGetValue(accessToken, out UserRecord user)) return user;
            throw new DataCraftRefusedException("Not signed in");
        }

        // Nodes
        public static List<T> Get_Nodes<T>(string accessToken, bool browseAll) where T : NodeModel
        {
            UserRecord user = Get_User(accessToken);
            if (browseAll && !user.IsGlobalAdmin) throw new DataCraftRefusedException("Not a global admin");
            return get_AllNodes<T>().Where(n => browseAll || get_IsVisible(n, user, false)).ToList();
        }

        public static T Get_Node<T>(string accessToken, string appIdentifier) where T : NodeModel
        {
            UserRecord user = Get_User(accessToken);
            return get_AllNodes<T>().FirstOrDefault(n => n.AppIdentifier == appIdentifier && get_IsVisible(n, user, true));
        }

        /// <summary> Writes the node; a user may write only nodes of its own scope (an admin any). </summary>
        public static void Do_SaveNode(string accessToken, NodeModel node, bool mustBeNew)
        {
            UserRecord user = Get_User(accessToken);
            if (!user.IsGlobalAdmin && node.ScopeId != user.ScopeId) throw new DataCraftRefusedException("Node is not in the user's scope");
            string folder = Path.Combine(Get_DataPath(), "nodes", node.GetType().Name);
            lock (fileLock)
            {
                if (string.IsNullOrEmpty(node.Id)) node.Id = Guid.NewGuid().ToString("N");
                else if (mustBeNew) throw new DataCraftRefusedException("Node exists already: " + node.Id);
                string file = Path.Combine(folder, node.Id + ".json");
                if (File.Exists(file) && !user.IsGlobalAdmin)
                {
                    NodeModel stored = (NodeModel)JsonConvert.DeserializeObject(File.ReadAllText(file), node.GetType());
                    if (stored.ScopeId != user.ScopeId) throw new DataCraftRefusedException("Node belongs to another scope");
                }
                Directory.CreateDirectory(folder);
                File.WriteAllText(file, JsonConvert.SerializeObject(node, Formatting.Indented));
            }
        }

        /// <summary>
        /// A teacher's judgement of the user's latest round (of that lesson when one is named; the latest is the last
        /// one written): the round's judgement node, in the user's scope, gets the score, so a round judged again
        /// keeps one judgement. Returns the round's AppIdentifier; refused for an unknown user or one with no round.
        /// </summary>
        public static string Do_JudgeLatestRound(string userName, int score, string lessonIdentifier = null)
        {
            UserRecord user = get_Users().FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase))
                ?? throw new DataCraftRefusedException("Unknown user: " + userName);
            lock (fileLock)
            {
                string rounds = Path.Combine(Get_DataPath(), "nodes", "PortfolioItemNode");
                JObject round = (Directory.Exists(rounds) ? Directory.GetFiles(rounds, "*.json") : new string[0])
                    .OrderBy(File.GetLastWriteTimeUtc).Select(f => JObject.Parse(File.ReadAllText(f)))
                    .Where(n => (string)n["ScopeId"] == user.ScopeId && (lessonIdentifier == null || (string)n["Les"]?["AppIdentifier"] == lessonIdentifier))
                    .LastOrDefault() ?? throw new DataCraftRefusedException($"{user.UserName} has no round" + (lessonIdentifier == null ? "" : " of lesson " + lessonIdentifier));
                string roundId = (string)round["AppIdentifier"];

                string folder = Path.Combine(Get_DataPath(), "nodes", "PortfolioItemJudgementNode");
                Directory.CreateDirectory(folder);
                JObject judgement = Directory.GetFiles(folder, "*.json").Select(f => JObject.Parse(File.ReadAllText(f)))
                    .FirstOrDefault(n => (string)n["PortfolioItem"]?["AppIdentifier"] == roundId)
                    ?? new JObject { ["Id"] = Guid.NewGuid().ToString("N"), ["AppIdentifier"] = Guid.NewGuid().ToString("N"), ["ScopeId"] = user.ScopeId,
                        ["PortfolioItem"] = new JObject { ["AppIdentifier"] = roundId }, ["Justification"] = "", ["StartNewRound"] = false };
                judgement["OverallScore"] = score;
                File.WriteAllText(Path.Combine(folder, (string)judgement["Id"] + ".json"), judgement.ToString(Formatting.Indented));
                return roundId;
            }
        }

        // Files
        public static void Do_WriteFile(string accessToken, NodeModel owner, string fileId, byte[] data)
        {
            UserRecord user = Get_User(accessToken);
            if (!user.IsGlobalAdmin && owner.ScopeId != user.ScopeId) throw new DataCraftRefusedException("File owner is not in the user's scope");
            string folder = Path.Combine(Get_DataPath(), "files");
            Directory.CreateDirectory(folder);
            lock (fileLock) File.WriteAllBytes(Path.Combine(folder, fileId), data);
        }

        public static byte[] Get_File(string accessToken, string fileId)
        {
            Get_User(accessToken);
            string file = Path.Combine(Get_DataPath(), "files", fileId ?? "");
            lock (fileLock) return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        static bool get_IsVisible(NodeModel node, UserRecord user, bool adminSeesAll)
        {
            return string.IsNullOrEmpty(node.ScopeId) || node.ScopeId == user.ScopeId || (adminSeesAll && user.IsGlobalAdmin);
        }

        static IEnumerable<T> get_AllNodes<T>() where T : NodeModel
        {
            string folder = Path.Combine(Get_DataPath(), "nodes", typeof(T).Name);
            if (!Directory.Exists(folder)) return Enumerable.Empty<T>();
            lock (fileLock)
                return Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => JsonConvert.DeserializeObject<T>(File.ReadAllText(f))).ToList();
        }

        static List<UserRecord> get_Users()
        {
            string file = Path.Combine(Get_DataPath(), "users.json");
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<UserRecord>>(File.ReadAllText(file)) : new List<UserRecord>();
        }

        static string do_OpenSession(UserRecord user)
        {
            string token = Guid.NewGuid().ToString("N");
            lock (sessions) sessions[token] = user;
            return token;
        }

        static void do_Copy(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(Path.Combine(to, Path.GetRelativePath(from, dir)));
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, Path.Combine(to, Path.GetRelativePath(from, file)), true);
        }
    }
}
