/*
 * A DataCraft node model for one social-media post: group reference, name, company name, date,
 * text, image file and like count. It is marked for both the Global and Project scopes.
 */
using Telrevia.DataCraft.Lib.Attributes;
using Telrevia.DataCraft.Lib.Models;
using System;

namespace SELTAVEL
{
    [DataCraftScope(DataCraftScopes.Global | DataCraftScopes.Project)]
    public class SocialMediaPostNode : NodeModel
    {
        public NodeReference<Telrevia.DataCraft.NodeModels.GroupNode> Group { get; set; }
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public DateTime Date { get; set; }
        public string Text { get; set; }
        public DataCraftFile Image { get; set; }
        public int Likes { get; set; }
    }
}
