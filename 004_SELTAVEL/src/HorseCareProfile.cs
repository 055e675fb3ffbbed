using System;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Which care types a horse gets, one flag per HorseCareType. Horses are saved with their
    /// profile as a SavableArray_Int (1 = included). The personal and pension profiles and the
    /// burden of each care type come from the HorseCareProfileData asset.
    /// </summary>
    public class HorseCareProfile
    {
        private static HorseCareProfileData data;

        private readonly bool[] careTypes = new bool[Enum.GetValues(typeof(HorseCareType)).Length];

        public HorseCareProfile(SavableArray_Int savedProfile)
        {
            for (int i = 0; i < careTypes.Length && i < savedProfile.value.Length; i++)
                careTypes[i] = savedProfile.value[i] != 0;
        }
        private HorseCareProfile(Func<HorseCareProfileData.Entry, bool> isIncluded)
        {
            foreach (HorseCareType type in Enum.GetValues(typeof(HorseCareType)))
                careTypes[(int)type] = get_Data().Get_Entry(type, out HorseCareProfileData.Entry entry) && isIncluded(entry);
        }

        /// <summary>
        /// The sum of the burdens of the included care types.
        /// </summary>
        public int Get_CaregiverBurden()
        {
            int burden = 0;
            for (int i = 0; i < careTypes.Length; i++)
                if (careTypes[i]) burden += Get_CareBurdenInfo((HorseCareType)i);
            return burden;
        }
        public void Do_Save(SavableArray_Int savedProfile)
        {
            if (savedProfile.value.Length < careTypes.Length) savedProfile.value = new int[careTypes.Length];
            for (int i = 0; i < careTypes.Length; i++)
                savedProfile.value[i] = careTypes[i] ? 1 : 0;
        }

        public static int Get_CareBurdenInfo(HorseCareType type)
        {
            return get_Data().Get_Entry(type, out HorseCareProfileData.Entry entry) ? entry.burden : 0;
        }
        public static HorseCareProfile Get_PersonalCareProfile()
        {
            return new HorseCareProfile(entry => entry.personal);
        }
        public static HorseCareProfile Get_PensionCareProfile()
        {
            return new HorseCareProfile(entry => entry.pension);
        }

        /// <summary>
        /// Loaded once; a missing asset gives an empty one, so no care is included or costs anything.
        /// </summary>
        private static HorseCareProfileData get_Data()
        {
            if (data == null)
                data = Resources.Load<HorseCareProfileData>(HorseCareProfileData.assetKey) ?? ScriptableObject.CreateInstance<HorseCareProfileData>();
            return data;
        }
    }
}
