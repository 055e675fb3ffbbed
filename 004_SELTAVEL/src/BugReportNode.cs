using System;
using Telrevia.DataCraft.Lib.Attributes;
using Telrevia.DataCraft.Lib.Models;
using Telrevia.DataCraft.NodeModels;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// A bug report sent from the game, with the player's save attached as a file.
    /// </summary>
    [Serializable]
    [DataCraftScope(DataCraftScopes.User)]
    public class BugReportNode : NodeModel
    {
        /// <summary>
        /// The user who sent the report.
        /// </summary>
        public NodeReference<UserNode> User { get; set; }

        [field: SerializeField]
        public string Report { get; set; }

        [field: SerializeField]
        public string AppVersion { get; set; }

        [field: SerializeField]
        public string Platform { get; set; }

        [field: SerializeField]
        public DateTime Date { get; set; }

        /// <summary>
        /// The save file as it was when the report was sent.
        /// </summary>
        public DataCraftFile Save { get; set; }
    }
}
