/*
 * Data node for a portfolio item: its text, its attached files, a LesNode reference and a sent
 * flag.
 */
using System;
using System.Collections.Generic;
using Telrevia.DataCraft.Lib.Attributes;
using Telrevia.DataCraft.Lib.Models;
using UnityEngine;

namespace SELTAVEL
{
    [Serializable]
    [DataCraftScope(DataCraftScopes.Interaction | DataCraftScopes.User)]
    public class PortfolioItemNode : NodeModel
    {
        /// <summary>
        /// Starts as an empty string rather than null, and the file list below starts as an empty
        /// list.
        /// </summary>
        [field: SerializeField]
        public string Bewijslast { get; set; } = string.Empty;
        [field: SerializeField]
        public List<DataCraftFile> BewijsBestanden { get; set; } = new List<DataCraftFile>();
        /// <summary>
        /// Without a field attribute, Unity's serializer skips this reference's backing field.
        /// </summary>
        public NodeReference<LesNode> Les { get; set; }

        [field: SerializeField]
        public bool Sent { get; set; }
    }
}
