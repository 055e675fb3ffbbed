/*
 * An int list saved as a JSON number array, empty unless given a default.
 */
using System.Collections.Generic;

namespace SELTAVEL
{
    public class SavableList_Int : SavableList<int>
    {
        public SavableList_Int(string key, List<int> defaultValue = null) : base(key, defaultValue) { }
    }
}
