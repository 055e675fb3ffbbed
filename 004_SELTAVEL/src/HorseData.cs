using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// Saved data every horse has, for sale or stabled: ID, name, gender, variant, type and base
    /// productivity. The variant picks the avatar and the prefab; variant 0 is the unicorn, so a
    /// variant range starting at 1 leaves it out (the upper bound is exclusive).
    /// </summary>
    public abstract class HorseData : ReadWriteSaveData, IIdentifiable, IAddressable
    {
        private static readonly string[] horseNames = new string[]
        {
            "Bella", "Storm", "Luna", "Max", "Daisy", "Thunder", "Sparky", "Nova",
            "Pepper", "Duke", "Maple", "Shadow", "Willow", "Comet", "Ginger", "Rocky",
        };

        protected SavableID                 id                              = new SavableID();
        protected SavableString             horseName                       = new SavableString("name");
        protected SavableEnum<Gender>       gender                          = new SavableEnum<Gender>("gender");
        protected SavableInt                variant                         = new SavableInt("variant");
        protected SavableEnum<HorseType>    type                            = new SavableEnum<HorseType>("type");
        protected SavableInt                baseProductivity                = new SavableInt("base_productivity", 1);

        public string                       Name                            { get { return horseName.value; } }
        public Gender                       Gender                          { get { return gender.EnumValue; } }
        public int                          Variant                         { get { return variant.value; } }
        public HorseType                    Type                            { get { return type.EnumValue; } }
        public int                          BaseProductivity                { get { return baseProductivity.value; } }

        /// <summary>
        /// Used before Do_ReadData, which fills every field.
        /// </summary>
        protected HorseData() { }
        /// <summary>
        /// New horse with a new ID and a random name, gender and variant in variantRange.
        /// </summary>
        protected HorseData(HorseType type, Vector2Int variantRange, int baseProductivity = 1)
            : this(IDGenerator.Instance.Get_NewID(), Random.Range(variantRange.x, variantRange.y), (Gender)Random.Range(0, 2),
                  horseNames[Random.Range(0, horseNames.Length)], type, baseProductivity) { }
        protected HorseData(ID id, int variant, Gender gender, string name, HorseType type, int baseProductivity)
        {
            this.id.IdValue                                 = id;
            this.variant.value                              = variant;
            this.gender.EnumValue                           = gender;
            this.horseName.value                            = name;
            this.type.EnumValue                             = type;
            this.baseProductivity.value                     = baseProductivity;
        }

        public ID Get_ID()
        {
            return id.IdValue;
        }
        /// <summary>
        /// One prefab per variant, e.g. "horse_3".
        /// </summary>
        public string Get_PrefabKey()
        {
            return "horse_" + variant.value;
        }
    }
}
