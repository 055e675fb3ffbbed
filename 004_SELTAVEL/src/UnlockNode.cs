using System;
using Telrevia.DataCraft.Lib.Attributes;
using Telrevia.DataCraft.Lib.Models;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Represents an unlock node.
    /// </summary>
    [Serializable]
    [DataCraftScope(DataCraftScopes.CDT)]
    public class UnlockNode : NodeModel
    {
        /// <summary>
        /// The unique identifier of the unlock.
        /// </summary>
        [field: SerializeField]
        public string Identifier { get; set; }
    }
}
