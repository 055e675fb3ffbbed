/*
 * Serializable DataCraft node model for a user: display name, save timestamp as a string, a saved
 * file, and lists of LesNode references for started and locked entries.
 */
using Telrevia.DataCraft.Lib.Models;
using System;
using SELTAVEL;

namespace Telrevia.DataCraft.NodeModels
{
    [Serializable]
    public class UserNode : NodeModel
    {
        //Here the data that is going to be saved/acessed
        public string DisplayName { get; set; }
        public string SaveDate { get; set; }
        public DataCraftFile Save { get; set; }
        public DataCraftList<NodeReference<LesNode>> StartedLessons { get; set; }

        public DataCraftList<NodeReference<LesNode>> LockedLessons { get; set; }
    }
}
