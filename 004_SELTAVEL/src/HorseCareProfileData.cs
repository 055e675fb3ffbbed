using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The care needs asset (Resources "HorseCareProfileData"): per care type, the caregiver burden
    /// one care costs and whether the personal and the pension profile include it. A care type
    /// missing from the list costs nothing and is in neither profile.
    /// </summary>
    public class HorseCareProfileData : ScriptableObject
    {
        public const string assetKey = "HorseCareProfileData";

        [Serializable]
        public class Entry
        {
            public HorseCareType    type;
            public int              burden;
            public bool             personal;
            public bool             pension;
        }

        [SerializeField] private List<Entry> careTypes = new List<Entry>();

        public bool Get_Entry(HorseCareType type, out Entry entry)
        {
            entry = careTypes.Find(e => e.type == type);
            return entry != null;
        }
    }
}
