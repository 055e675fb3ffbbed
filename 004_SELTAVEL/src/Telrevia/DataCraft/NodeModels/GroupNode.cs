/*
 * Publicly scoped DataCraft node model holding a group's name and whether it has started.
 */
using Telrevia.DataCraft.Lib.Attributes;
using Telrevia.DataCraft.Lib.Models;

namespace Telrevia.DataCraft.NodeModels
{
    [DataCraftScope(DataCraftScopes.Public)]
    public class GroupNode : NodeModel
    {
        public string Name { get; set; }
        public bool Started { get; set; }
    }
}
