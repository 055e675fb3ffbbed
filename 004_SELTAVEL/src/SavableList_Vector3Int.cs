/*
 * Keeps a list of Unity Vector3Int values and writes only their coordinates; (1,2,3) and (4,5,6)
 * save as [[1,2,3],[4,5,6]].
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Saves each vector as an [x, y, z] array.
    /// </summary>
    public class SavableList_Vector3Int : SavableList<Vector3Int>
    {
        public SavableList_Vector3Int(string key, List<Vector3Int> defaultValue = null) : base(key, defaultValue) { }

        protected override string get_StringValue()
        {
            return JsonConvert.SerializeObject(value.Select(v => new[] { v.x, v.y, v.z }));
        }

        protected override bool do_SetStringValue(string raw)
        {
            List<int[]> parsed = JsonConvert.DeserializeObject<List<int[]>>(raw);
            if (parsed == null)
            {
                return false;
            }

            // Each inner array is read at indexes 0, 1 and 2, and the parsed list replaces the old
            // one rather than merging with it.
            value = parsed.Select(v => new Vector3Int(v[0], v[1], v[2])).ToList();
            return true;
        }
    }
}
