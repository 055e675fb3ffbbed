using System;
using Telrevia.DataCraft.Lib.Attributes;
using Telrevia.DataCraft.Lib.Models;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Represents a portfolio-item judgement node.
    /// </summary>
    [Serializable]
    [DataCraftScope(DataCraftScopes.Interaction | DataCraftScopes.User)]
    public class PortfolioItemJudgementNode : NodeModel
    {
        /// <summary>
        /// Gets or sets the portfolio item reference.
        /// </summary>
        [field: SerializeField]
        public NodeReference<PortfolioItemNode> PortfolioItem { get; set; }

        /// <summary>
        /// Gets or sets the overall score assigned to the portfolio item.
        /// </summary>
        [field: SerializeField]
        public int OverallScore { get; set; }

        /// <summary>
        /// Gets or sets the justification for the assigned score.
        /// </summary>
        [field: SerializeField]
        public string Justification { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to start a new judgement round.
        /// </summary>
        [field: SerializeField]
        public bool StartNewRound { get; set; }
    }
}
