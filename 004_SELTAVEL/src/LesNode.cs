using System;
using System.Collections.Generic;
using Telrevia.DataCraft.Lib.Attributes;
using Telrevia.DataCraft.Lib.Models;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Represents a lesson node.
    /// </summary>
    [Serializable]
    [DataCraftScope(DataCraftScopes.CDT)]
    public class LesNode : NodeModel
    {
        /// <summary>
        /// The unique index of the lesson.
        /// </summary>
        [field: SerializeField]
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the theme of the lesson.
        /// </summary>
        [field: SerializeField]
        public string Theme { get; set; }

        /// <summary>
        /// Gets or sets the title of the lesson.
        /// </summary>
        [field: SerializeField]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description of the lesson.
        /// </summary>
        [field: SerializeField]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the short description of the lesson.
        /// </summary>
        [field: SerializeField]
        public string ShortDescription { get; set; }

        /// <summary>
        /// Gets or sets the experience points (XP) earned from the lesson.
        /// </summary>
        [field: SerializeField]
        public int XP { get; set; }

        /// <summary>
        /// Gets or sets the tags associated with the lesson.
        /// </summary>
        [field: SerializeField]
        public string[] Tags { get; set; }

        /// <summary>
        /// Gets or sets the files for student.
        /// </summary>
        [field: SerializeField]
        public List<DataCraftFile> FilesForStudent { get; set; }

        /// <summary>
        /// Gets or sets the files for docent.
        /// </summary>
        [field: SerializeField]
        public List<DataCraftFile> FilesForDocent { get; set; }

        /// <summary>
        /// Gets or sets the quiz reference associated with the lesson.
        /// </summary>
        public NodeReference<QuizNode> Quiz { get; set; }

        /// <summary>
        /// Gets or sets the quest referenced by the lesson.
        /// </summary>
        public NodeReference<QuestNode>[] Quests { get; set; }

        /// <summary>
        /// Gets or sets the references to the prerequisite lessons.
        /// </summary>
        public NodeReference<LesNode>[] Requirements { get; set; }

        /// <summary>
        /// Gets or sets the unlock referenced by the lesson.
        /// </summary>
        public NodeReference<UnlockNode>[] Unlocks { get; set; }

        /// <summary>
        /// Gets or sets the workprocesses referenced by the lesson.
        /// </summary>
        public NodeReference<WerkprocesNode>[] Workprocess { get; set; }

        /// <summary>
        /// Gets or sets the web-links for the student.
        /// </summary>
        [field: SerializeField]
        public string[] LinksForStudent { get; set; }
    }
}
