/*
 * Holds one character's saved ID, name, gender, variant and optional prefab override as savable
 * fields under the data key "character". It also resolves which prefab key spawns the character.
 */
namespace SELTAVEL {
  public class CharacterData : ReadWriteSaveData, IIdentifiable, IAddressable {
    public string CharacterName {
      get { return characterName.value; }
    }

    public Gender CharacterGender {
      get { return characterGender.EnumValue; }
    }

    public int CharacterVariant {
      get { return characterVariant.value; }
    }

    #region SavableVariables
    protected SavableID         id               = new SavableID();
    protected SavableString     characterName    = new SavableString("name");
    protected SavableEnum<Gender> characterGender  = new SavableEnum<Gender>("gender");
    protected SavableInt        characterVariant = new SavableInt("variant");
    protected SavableString prefabOverride = new SavableString("prefab_override");
    #endregion

    public override string Get_DataKey() { return "character"; }

    #region IIdentifiable
    public ID Get_ID() {
      return id.IdValue;
    }
    #endregion

    #region Constructors
    public CharacterData() {}
    /// <summary>
    /// Builds a character whose look comes from gender and variant; the override is emptied so that
    /// Get_PrefabKey derives the key.
    /// </summary>
    public CharacterData(ID id, string characterName, Gender characterGender, int characterVariant) {
      this.id.IdValue = id;
      this.characterName.value = characterName;
      this.characterGender.EnumValue = characterGender;
      this.characterVariant.value = characterVariant;
      prefabOverride.value = string.Empty;
    }
    /// <summary>
    /// Builds a character with a fixed prefab; the variant is set to 0, and the given key takes
    /// priority over gender and variant.
    /// </summary>
    public CharacterData(ID id, string characterName, Gender characterGender, string prefabKey) {
      this.id.IdValue = id;
      this.characterName.value = characterName;
      this.characterGender.EnumValue = characterGender;
      this.characterVariant.value = 0;
      prefabOverride.value = prefabKey;
    }
    #endregion

    #region Methods
    /// <summary>
    /// A non-empty override is returned as it is. A null or empty override falls back to
    /// CharacterIdentity's key for the gender and variant pair.
    /// </summary>
    public string Get_PrefabKey() {
      if (!string.IsNullOrEmpty(prefabOverride.value)) return prefabOverride.value;
      return CharacterIdentity.Get_PrefabKey(characterGender.EnumValue, characterVariant.value);
    }
    #endregion
  }
}
