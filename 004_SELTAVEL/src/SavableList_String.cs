/*
 * A string list saved as a JSON array of strings, empty unless given a default.
 */
using System.Collections.Generic;

namespace SELTAVEL
{
    public class SavableList_String : SavableList<string>
    {
        public SavableList_String(string key, List<string> defaultValue = null) : base(key, defaultValue) { }
    }
}
