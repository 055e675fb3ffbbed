using System;
using Telrevia.DataCraft.Lib.Attributes;
using Telrevia.DataCraft.Lib.Models;

namespace SELTAVEL
{
    /// <summary>
    /// Represents a workprocess node.
    /// </summary>
    [Serializable]
    [DataCraftScope(DataCraftScopes.CDT)]
    public class WerkprocesNode : NodeModel
    {
        /// <summary>
        /// Gets or sets the title of the workprocess.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description of the workprocess.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the tags associated with the workprocess.
        /// </summary>
        public string[] Tags { get; set; }

        /// <summary>
        /// Gets or sets the index of the workprocess.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the display name of the workprocess.
        /// </summary>
        public string _displayName { get; set; }
    }
}
