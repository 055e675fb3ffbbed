using System;
using Telrevia.DataCraft.Lib.Models;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Represents a quest node.
    /// </summary>
    [Serializable]
    public class QuestNode : NodeModel
    {
        /// <summary>
        /// Gets or sets the unique identifier of the quest.
        /// </summary>
        [field: SerializeField]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the quest.
        /// </summary>
        [field: SerializeField]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the required quest level.
        /// </summary>
        [field: SerializeField]
        public int? Level { get; set; }

        /// <summary>
        /// Gets or sets the type of the quest.
        /// </summary>
        [field: SerializeField]
        public int QuestType { get; set; }

        /// <summary>
        /// Gets or sets the build target of the quest.
        /// </summary>
        [field: SerializeField]
        public string BuildTarget { get; set; }
    }
}
