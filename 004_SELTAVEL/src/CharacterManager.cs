/*
 * Creates and tracks the CharacterInstance objects of the running game, pairing each with a
 * CharacterModel copied from the prefab whose key matches its identity. A character can be built
 * from a bare identity, a CustomerData or an EmployeeData. The overloads without a time
 * instantiate the model at once. The overloads with a time hand the prefab to the CharacterSpawner
 * queue, and the model is filled in later. Every created instance stays in one list until it is
 * killed one by one, or until loading a save or the end of a day destroys them all, and two
 * in-game calendar dates add a scripted holiday visitor at the start of a day.
 */
using MHUtils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public class CharacterManager : Singleton<CharacterManager>, IStartOfDay, IEndOfDay
    {
        // Serialized vars
        //  Components
        [SerializeField] private Texture2D placeHolderCharacterPortrait;

        // Prefabs
        [SerializeField] private CharacterModel[] modelPrefabs;
        [SerializeField] private Transform spawnPoint;

        // Private vars
        //  Lists
        private List<CharacterInstance> characters = new List<CharacterInstance>();


        #region Save/Load
        /// <summary>
        /// Loading a save first destroys every tracked character, so none from the current session
        /// carry into the loaded state; nothing is read from saveFile here.
        /// </summary>
        public void Do_ReadData(SaveFile saveFile)
        {
            do_DestroyCharacters();
        }
        public void Do_WriteData(SaveFile saveFile) { }
        #endregion


        #region Getters
        /// <summary>
        /// Builds a character with a null ID from a bare identity and instantiates its model
        /// immediately as a child of this manager's transform, so the returned instance already has
        /// a model. The instance joins the tracked list before its model is created.
        /// </summary>
        public T Get_Character<T>(CharacterIdentity characterIdentity) where T : CharacterInstance, new()
        {
            T newCharacter = new T();
            characters.Add(newCharacter);

            newCharacter.Do_SetID(ID.Null);
            newCharacter.Do_SetIdentity(characterIdentity);

            CharacterModel prefab = get_CharacterModelPrefab(characterIdentity.Get_PrefabKey());
            CharacterModel createdModel = Instantiate(prefab, transform);

            // Reset puts the fresh copy's animator parameters at their idle values before any
            // caller uses it.
            createdModel.Do_ResetCharacter();

            newCharacter.Do_SetModel(createdModel);
            return newCharacter;
        }
        /// <summary>
        /// Deferred variant: the instance is returned at once with no model, and the spawner
        /// instantiates the prefab once the game clock reaches spawnTime, then runs onSpawned. Code
        /// must not touch the model before that callback.
        /// </summary>
        public T Get_Character<T>(CharacterIdentity characterIdentity, GameTime spawnTime, Action<T> onSpawned) where T : CharacterInstance, new()
        {
            T newCharacter = new T();
            characters.Add(newCharacter);
            newCharacter.Do_SetID(ID.Null);
            newCharacter.Do_SetIdentity(characterIdentity);

            CharacterModel prefab = get_CharacterModelPrefab(characterIdentity.Get_PrefabKey());

            // The spawner's callback takes a CharacterInstance; wrapping it lets the caller's
            // onSpawned receive the same object typed as T.
            Singleton<CharacterSpawner>.Instance.Do_SpawnCharacter(spawnTime, newCharacter, prefab, (instance) =>
            {
                onSpawned.Invoke(newCharacter);
            });

            return newCharacter;
        }
        public T Get_Character<T>(CharacterIdentity characterIdentity, Action<T> onSpawned) where T : CharacterInstance, new()
        {
            // Shortcut that queues the character with a default-constructed GameTime as its spawn
            // time.
            return Get_Character(characterIdentity, new GameTime(), onSpawned);
        }
        /// <summary>
        /// Same as the identity version, except that the ID, name, gender and variant come from the
        /// customer record.
        /// </summary>
        public T Get_Character<T>(CustomerData customer) where T : CharacterInstance, new()
        {
            T newCharacter = new T();
            characters.Add(newCharacter);

            newCharacter.Do_SetID(customer.Get_ID());

            CharacterIdentity identity = new CharacterIdentity(customer.CharacterName, customer.CharacterGender, customer.CharacterVariant);
            newCharacter.Do_SetIdentity(identity);

            CharacterModel prefab = get_CharacterModelPrefab(identity.Get_PrefabKey());
            CharacterModel createdModel = Instantiate(prefab, transform);

            createdModel.Do_ResetCharacter();

            newCharacter.Do_SetModel(createdModel);
            return newCharacter;
        }
        /// <summary>
        /// Queued counterpart of the customer version; the model arrives later through the spawner.
        /// </summary>
        public T Get_Character<T>(CustomerData customer, GameTime spawnTime, Action<T> onSpawned) where T : CharacterInstance, new()
        {
            T newCharacter = new T();
            characters.Add(newCharacter);
            newCharacter.Do_SetID(customer.Get_ID());

            CharacterIdentity identity = new CharacterIdentity(customer.CharacterName, customer.CharacterGender, customer.CharacterVariant);
            newCharacter.Do_SetIdentity(identity);
            CharacterModel prefab = get_CharacterModelPrefab(identity.Get_PrefabKey());

            Singleton<CharacterSpawner>.Instance.Do_SpawnCharacter(spawnTime, newCharacter, prefab, (instance) =>
            {
                onSpawned.Invoke(newCharacter);
            });

            return newCharacter;
        }
        public T Get_Character<T>(CustomerData customer, Action<T> onSpawned) where T : CharacterInstance, new()
        {
            return Get_Character(customer, new GameTime(), onSpawned);
        }
        /// <summary>
        /// Employee counterpart: the ID and identity are taken from the employee record.
        /// </summary>
        public T Get_Character<T>(EmployeeData employee) where T : CharacterInstance, new()
        {
            T newCharacter = new T();
            characters.Add(newCharacter);

            newCharacter.Do_SetID(employee.Get_ID());

            CharacterIdentity identity = new CharacterIdentity(employee.CharacterName, employee.CharacterGender, employee.CharacterVariant);
            newCharacter.Do_SetIdentity(identity);

            CharacterModel prefab = get_CharacterModelPrefab(identity.Get_PrefabKey());
            CharacterModel createdModel = Instantiate(prefab, transform);

            createdModel.Do_ResetCharacter();

            newCharacter.Do_SetModel(createdModel);
            return newCharacter;
        }
        public T Get_Character<T>(EmployeeData employee, GameTime spawnTime, Action<T> onSpawned) where T : CharacterInstance, new()
        {
            T newCharacter = new T();
            characters.Add(newCharacter);
            newCharacter.Do_SetID(employee.Get_ID());

            CharacterIdentity identity = new CharacterIdentity(employee.CharacterName, employee.CharacterGender, employee.CharacterVariant);
            newCharacter.Do_SetIdentity(identity);
            CharacterModel prefab = get_CharacterModelPrefab(identity.Get_PrefabKey());

            Singleton<CharacterSpawner>.Instance.Do_SpawnCharacter(spawnTime, newCharacter, prefab, (instance) =>
            {
                onSpawned.Invoke(newCharacter);
            });

            return newCharacter;
        }
        public T Get_Character<T>(EmployeeData employee, Action<T> onSpawned) where T : CharacterInstance, new()
        {
            return Get_Character(employee, new GameTime(), onSpawned);
        }
        #endregion

        #region Instance Getters
        /// <summary>
        /// Both overloads resolve through the prefab list, so the portrait returned is the one
        /// stored on the matching prefab, not on any live model.
        /// </summary>
        public Texture2D Get_CharacterPortrait(CharacterIdentity identity)
        {
            string prefabKey = identity.Get_PrefabKey();
            return Get_CharacterPortrait(prefabKey);
        }
        public Texture2D Get_CharacterPortrait(string prefabKey)
        {
            CharacterModel prefab = get_CharacterModelPrefab(prefabKey);
            // An unknown key has already logged an error in get_CharacterModelPrefab; the
            // placeholder texture is returned in place of null.
            if (prefab == null)
            {
                return placeHolderCharacterPortrait;
            }
            return prefab.CharacterPortrait;
        }
        #endregion


        #region Methods
        /// <summary>
        /// Removes the character from tracking before it destroys itself, so a later bulk destroy
        /// will not reach it again.
        /// </summary>
        public void Do_KillCharacter(CharacterInstance character)
        {
            characters.Remove(character);
            character.Do_SelfDestruct();
        }
        /// <summary>
        /// Matches the exact runtime type only: with T as CharacterInstance_Human, an instance of a
        /// subclass of it is left alive.
        /// </summary>
        public void Do_KillCharacters<T>() where T : CharacterInstance
        {
            Type type = typeof(T);
            for (int i = 0; i < characters.Count; i++)
            {
                if (characters[i].GetType() != type)
                {
                    continue;
                }

                characters[i].Do_SelfDestruct();
                characters.RemoveAt(i);
                // Stepping back after RemoveAt keeps the loop from skipping the element that slid
                // into index i.
                i--;
            }
        }
        #endregion


        #region Day Routines
        public void On_StartOfDay(int day)
        {
            // Tests the in-game calendar date from TimeManager, not the day count passed in,
            // against the two event dates.
            GameDate currentDate = Singleton<TimeManager>.Instance.CurrentDate;
            if (currentDate.month == 2 && currentDate.day == 27) do_PlayEventHalloween();
            if (currentDate.month == 3 && currentDate.day == 24) do_PlayEventChristmas();
        }
        public void On_EndOfDay(int day)
        {
            // Every character still tracked at the end of the day is destroyed, so none carry over
            // to the next day.
            do_DestroyCharacters();
        }
        #endregion


        #region Utilities
        /// <summary>
        /// Linear search by prefab key in which the first match wins. On a miss it logs the key and
        /// returns null; of the shown callers, only Get_CharacterPortrait checks for null.
        /// </summary>
        private CharacterModel get_CharacterModelPrefab(string prefabKey)
        {
            foreach (CharacterModel model in modelPrefabs)
            {
                if (model.Get_PrefabKey() != prefabKey)
                {
                    continue;
                }

                return model;
            }

            Debug.LogError(prefabKey);
            return null;
        }
        /// <summary>
        /// Random.Range with ints excludes its upper bound, so caregivers get 0–3, trainers 4–7 and
        /// both customer types 8–18, while NPCs always get 0. Unlisted types log an error and get
        /// 0.
        /// </summary>
        public static int Get_RandomCharacterVariant(CharacterType characterType)
        {
            switch (characterType)
            {
                case CharacterType.NPC:
                    return 0;
                case CharacterType.Employee_Caregiver:
                    return UnityEngine.Random.Range(0, 4);
                case CharacterType.Employee_Trainer:
                    return UnityEngine.Random.Range(4, 8);
                case CharacterType.Customer_Pension:
                case CharacterType.Customer_Rider:
                    return UnityEngine.Random.Range(8, 19);
                default:
                    Debug.LogError(characterType);
                    return 0;
            }
        }
        /// <summary>
        /// Draws an integer from 0 to femaleChance + maleChance - 1 and splits the result at
        /// femaleChance; for Customer_Rider the roll is 0–29 and the split falls at 10. Unlisted
        /// types log an error and use equal weights of 10.
        /// </summary>
        public static Gender Get_RandomGender(CharacterType characterType)
        {
            int femaleChance = 10;
            int maleChance;
            switch (characterType)
            {
                case CharacterType.Customer_Pension:
                    maleChance = 15;
                    break;
                case CharacterType.Customer_Rider:
                    maleChance = 20;  
                    break;
                case CharacterType.Employee_Caregiver:
                    maleChance = 15; 
                    break;
                case CharacterType.Employee_Trainer:
                    maleChance = 10;  
                    break;
                default:
                    maleChance = femaleChance;
                    Debug.LogError(characterType);
                    break;
            }

            int chance = UnityEngine.Random.Range(0, femaleChance + maleChance);
            if (chance >= femaleChance)
            {
                return Gender.Female;
            }
            return Gender.Male;
        }
        /// <summary>
        /// Null entries are skipped but still removed by the Clear that follows.
        /// </summary>
        private void do_DestroyCharacters()
        {
            foreach (CharacterInstance character in characters)
            {
                if (character == null)
                {
                    continue;
                }
                character.Do_SelfDestruct();
            }
            characters.Clear();
        }
        #endregion

        #region Special Events

        /// <summary>
        /// Queues a Skeleton character for GameTime(9, 0). Once it has spawned, it opens a dialogue
        /// with the [HALLOWEEN] entry from the Localization_Events table, with no answer options
        /// and a Blue exclamation state.
        /// </summary>
        private void do_PlayEventHalloween()
        {
            Get_Character<CharacterInstance_Human>(CharacterIdentity.Skeleton, new GameTime(9, 0), character =>
            {
                character.Do_DialogueRoutine(new Dialogue(new("Localization_Events", "[HALLOWEEN]"), new DialogueOption[] { }), ExclemationState.Blue);
            });
        }

        /// <summary>
        /// Same as the Halloween event, but with the Santa identity and the [CHRISTMAS] entry.
        /// </summary>
        private void do_PlayEventChristmas()
        {
            Get_Character<CharacterInstance_Human>(CharacterIdentity.Santa, new GameTime(9, 0), character =>
            {
                character.Do_DialogueRoutine(new Dialogue(new("Localization_Events", "[CHRISTMAS]"), new DialogueOption[] { }), ExclemationState.Blue);
            });
        }

        #endregion
    }
}
