/*
 * Describes how a character looks and is named, kept in read-only fields set by one of two
 * constructors: one takes a numbered variant and leaves the prefab key empty, the other takes a
 * fixed prefab key and sets the variant to 0. Get_PrefabKey uses the fixed key when there is one;
 * otherwise it builds the key from gender and variant through the static overload, which is also
 * public for callers without an instance. The named-character properties each make a fresh
 * instance with a fixed key. Get_RandomName picks from a per-gender name list.
 */
namespace SELTAVEL
{
    /// <summary>
    /// Who a character is on screen: name, gender and the model it wears, either a numbered
    /// variant of its gender or a fixed prefab key for the named characters.
    /// </summary>
    public class CharacterIdentity
    {
        private static readonly string[] femaleNames = { "Anna", "Sophie", "Julia", "Emma", "Lotte", "Mila", "Sara", "Eva", "Noor", "Lisa", "Fleur", "Iris" };
        private static readonly string[] maleNames = { "Daan", "Lucas", "Sem", "Thomas", "Bram", "Ruben", "Milan", "Jesse", "Tim", "Noah", "Max", "Finn" };

        private readonly string characterName;
        private readonly Gender characterGender;
        private readonly int characterVariant;
        /// <summary>
        /// Empty for variant characters; Get_PrefabKey relies on that to fall back to the gender
        /// and variant key.
        /// </summary>
        private readonly string prefabKey;

        public string CharacterName => characterName;
        public Gender CharacterGender => characterGender;
        public int CharacterVariant => characterVariant;

        public CharacterIdentity(string characterName, Gender characterGender, int characterVariant)
        {
            this.characterName = characterName;
            this.characterGender = characterGender;
            this.characterVariant = characterVariant;
            // An empty string, not null, marks "no fixed key"; the IsNullOrEmpty check treats both
            // the same.
            prefabKey = string.Empty;
        }
        public CharacterIdentity(string characterName, Gender characterGender, string prefabKey)
        {
            this.characterName = characterName;
            this.characterGender = characterGender;
            // The variant is never read while the fixed key is set, because Get_PrefabKey returns
            // the fixed key first.
            characterVariant = 0;
            this.prefabKey = prefabKey;
        }

        #region Named characters
        /// <summary>
        /// Each read builds a new object, so two reads of the same property have equal fields but
        /// are different references.
        /// </summary>
        public static CharacterIdentity Boss => new CharacterIdentity("Mr. Hendriks", Gender.Male, "character_boss");
        public static CharacterIdentity Deliveryman => new CharacterIdentity("Kees", Gender.Male, "character_deliveryman");
        public static CharacterIdentity Doctor => new CharacterIdentity("Dr. Vos", Gender.Female, "character_doctor");
        public static CharacterIdentity Dog => new CharacterIdentity("Bobby", Gender.Male, "character_dog");
        public static CharacterIdentity Grandma => new CharacterIdentity("Grandma", Gender.Female, "character_grandma");
        public static CharacterIdentity Hoofsmith => new CharacterIdentity("Gerrit", Gender.Male, "character_hoofsmith");
        public static CharacterIdentity Lawnmower => new CharacterIdentity("Lawnmower", Gender.Male, "character_lawnmower");
        public static CharacterIdentity Manureman => new CharacterIdentity("Henk", Gender.Male, "character_manureman");
        public static CharacterIdentity Postman => new CharacterIdentity("Piet", Gender.Male, "character_postman");
        public static CharacterIdentity Salesman => new CharacterIdentity("Mr. de Wit", Gender.Male, "character_salesman");
        public static CharacterIdentity Santa => new CharacterIdentity("Santa", Gender.Male, "character_santa");
        public static CharacterIdentity Skeleton => new CharacterIdentity("Skeleton", Gender.Male, "character_skeleton");
        #endregion

        /// <summary>
        /// A fixed prefab key wins; otherwise the key is built from gender and variant.
        /// </summary>
        public string Get_PrefabKey()
        {
            if (!string.IsNullOrEmpty(prefabKey))
                return prefabKey;
            return Get_PrefabKey(characterGender, characterVariant);
        }

        /// <summary>
        /// For example, a female of variant 9 wears "character_female_9".
        /// </summary>
        public static string Get_PrefabKey(Gender gender, int variant)
        {
            // ToLowerInvariant keeps the key the same whatever the device's culture is.
            return $"character_{gender.ToString().ToLowerInvariant()}_{variant}";
        }

        public static string Get_RandomName(Gender gender)
        {
            // Any gender other than Female draws from the male list.
            string[] names = gender == Gender.Female ? femaleNames : maleNames;
            // The int overload of Random.Range excludes the maximum, so with 12 names the index
            // runs from 0 to 11; the same name can come up again.
            return names[UnityEngine.Random.Range(0, names.Length)];
        }
    }
}
