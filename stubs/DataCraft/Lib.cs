// Stand-in for the DataCraft client library's engine-free part (Telrevia.DataCraft.Lib.*): the signed-in user's
// scope, node models, references between nodes, lists, files and the scope attribute, as the game's files call them.
// Every read and write goes to the in-process server stand-in, Telrevia.DataCraft.Unity.Api.DataCraftServer.
#pragma warning disable CS1998
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Telrevia.DataCraft.Lib.Interfaces;
using Telrevia.DataCraft.Lib.Models.Files;
using Telrevia.DataCraft.Unity.Api;
using UnityEngine;

namespace Telrevia.DataCraft.Lib
{
    /// <summary> The client's session: the access token of the signed-in user and that user's scope. </summary>
    public class DCLib
    {
        public static DCLib Instance { get; } = new DCLib();

        public string AccessToken { get; private set; }
        /// <summary> The scope that CreateUserNode gives new nodes; empty while nobody is signed in. </summary>
        public string DefaultUserScopeId { get; private set; } = string.Empty;
        public bool IsSignedIn => !string.IsNullOrEmpty(AccessToken);

        /// <summary> Signs the client in with a token the login handlers got; an unknown token is refused. </summary>
        public void SignIn(string accessToken)
        {
            DataCraftServer.UserRecord user = DataCraftServer.Get_User(accessToken);
            AccessToken = accessToken;
            DefaultUserScopeId = user.ScopeId;
        }

        public void SignOut()
        {
            AccessToken = null;
            DefaultUserScopeId = string.Empty;
        }
    }
}

namespace Telrevia.DataCraft.Lib.Interfaces
{
    /// <summary> What a GetNodesAsync query may ask for. By default a user sees the shared nodes and its own. </summary>
    public interface INodeQuery
    {
        /// <summary> Every node of the type, whoever owns it; the server refuses it for a user who is no global admin. </summary>
        void BrowseAllAsGlobalAdmin();
    }
}

namespace Telrevia.DataCraft.Lib.Attributes
{
    [Flags]
    public enum DataCraftScopes
    {
        Public = 1,
        Global = 2,
        Project = 4,
        CDT = 8,
        Interaction = 16,
        User = 32
    }

    /// <summary> The scopes a node type lives in; the stand-in server keeps it as information only (ownership is the node's ScopeId). </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class DataCraftScopeAttribute : Attribute
    {
        public DataCraftScopes Scopes { get; }
        public DataCraftScopeAttribute(DataCraftScopes scopes) { Scopes = scopes; }
    }
}

namespace Telrevia.DataCraft.Lib.Models.Files
{
    public class FileExtraProperties
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public long Size { get; set; }
    }
}

namespace Telrevia.DataCraft.Lib.Models
{
    /// <summary>
    /// Base of every node. Id is the server's key; AppIdentifier is the game's own key that references use;
    /// ScopeId is the owning user's scope, empty for shared nodes (lessons, quests...).
    /// </summary>
    public abstract class NodeModel
    {
        public string Id { get; set; }
        public string AppIdentifier { get; set; }
        public string ScopeId { get; set; }
    }

    /// <summary> A reference to another node by its AppIdentifier; Node holds it once loaded. </summary>
    public class NodeReference<T> where T : NodeModel
    {
        public string AppIdentifier { get; set; }
        [JsonIgnore]
        public T Node { get; private set; }

        public static NodeReference<T> Create(string appIdentifier) => new NodeReference<T> { AppIdentifier = appIdentifier };
        public static NodeReference<T> Create(T node) => new NodeReference<T> { AppIdentifier = node?.AppIdentifier, Node = node };

        /// <summary> Takes the node from nodes already fetched, without asking the server; false when it is not there. </summary>
        public bool LoadFromPreloadedList(IEnumerable<T> nodes)
        {
            Node = nodes?.FirstOrDefault(n => n != null && n.AppIdentifier == AppIdentifier);
            return Node != null;
        }

        /// <summary> Fetches the node from the server; null when it does not exist or is not visible. </summary>
        public async Awaitable<T> LoadNodeAsync()
        {
            Node = DataCraftServer.Get_Node<T>(DCLib.Instance.AccessToken, AppIdentifier);
            return Node;
        }
    }

    public static class NodeReferenceExtensions
    {
        public static void LoadFromPreloadedList<T>(this IEnumerable<NodeReference<T>> references, IEnumerable<T> nodes) where T : NodeModel
        {
            foreach (NodeReference<T> reference in references)
                reference?.LoadFromPreloadedList(nodes);
        }
    }

    /// <summary> A list property of a node, stored inline with it. </summary>
    public class DataCraftList<T> : List<T>
    {
        public DataCraftList() { }
        public DataCraftList(IEnumerable<T> items) : base(items) { }
    }

    /// <summary> A file property of a node: the node stores the metadata, the server stores the bytes under Id. </summary>
    public class DataCraftFile
    {
        public string Id { get; set; }
        public string PropertyName { get; set; }
        /// <summary> The stored file name; empty until a file is uploaded. </summary>
        public string Value { get; set; }
        public FileExtraProperties ExtraProperties { get; set; } = new FileExtraProperties();
        [JsonIgnore]
        public bool HasFile => !string.IsNullOrEmpty(Value);

        /// <summary> A file slot for owner's property, with no content yet. </summary>
        public static DataCraftFile CreateEmpty(NodeModel owner, string propertyName)
        {
            if (owner == null) throw new ArgumentNullException(nameof(owner));
            return new DataCraftFile { Id = Guid.NewGuid().ToString("N"), PropertyName = propertyName };
        }

        /// <summary> Stores the bytes and saves owner, whose property holds this file, with the new metadata. </summary>
        public async Awaitable UploadFileAsync(byte[] data, string fileName, NodeModel owner)
        {
            DataCraftServer.Do_WriteFile(DCLib.Instance.AccessToken, owner, Id, data);
            Value = fileName;
            ExtraProperties = new FileExtraProperties { FileName = fileName, ContentType = get_ContentType(fileName), Size = data.LongLength };
            DataCraftServer.Do_SaveNode(DCLib.Instance.AccessToken, owner, false);
        }

        public async Awaitable<byte[]> DownloadByteArrayAsync()
        {
            return HasFile ? DataCraftServer.Get_File(DCLib.Instance.AccessToken, Id) : null;
        }

        /// <summary> The file as a texture; onProgress gets 1 when done. Null when there is no file. </summary>
        public async Awaitable<Texture2D> DownloadTexture2DAsync(Action<float> onProgress)
        {
            byte[] data = await DownloadByteArrayAsync();
            onProgress?.Invoke(1f);
            if (data == null) return null;
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(data);
            return texture;
        }

        static string get_ContentType(string fileName)
        {
            switch (Path.GetExtension(fileName ?? "").ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".json": return "application/json";
                default: return "application/octet-stream";
            }
        }
    }
}
