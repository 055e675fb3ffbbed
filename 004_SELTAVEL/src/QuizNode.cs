using Telrevia.DataCraft.Lib.Models;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Represents a quiz node.
    /// </summary>
    public class QuizNode : NodeModel
    {
        /// <summary>
        /// Gets or sets the name of the quiz.
        /// </summary>
        public string Name { get; set; }
    }
}
