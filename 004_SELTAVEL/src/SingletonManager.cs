using System;
using System.Collections.Generic;
using System.Linq;
using SELTAVEL;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace MHUtils
{
    /// <summary>
    /// A singleton that makes and keeps the instances of one kind (BuildingManager: the buildings).
    /// do_Instantiate builds the prefab that get_PrefabKey names for the save data, lets the new
    /// instance read that data and keeps it in instances until it is destroyed through the manager.
    /// It lives beside the game's files because it works on their save data types.
    /// </summary>
    public abstract class SingletonManager<TManager, TInstance> : Singleton<TManager>
        where TManager : SingletonManager<TManager, TInstance>
        where TInstance : Component, IAddressable, IIdentifiable, IDestructable, IReadWriteSaveData
    {
        [SerializeField] protected TInstance[] prefabs;
        protected List<TInstance> instances = new List<TInstance>();

        protected abstract string get_PrefabKey(SaveFileData saveData);

        public IEnumerable<TInstance> Get_Instances()
        {
            return instances;
        }

        /// <summary>
        /// Finds the instance of type T with the given ID; a null ID finds nothing.
        /// </summary>
        public bool Get_Instance<T>(ID id, out T instance) where T : TInstance
        {
            return id.Get_Match(instances.OfType<T>(), out instance);
        }

        public int Get_CustomCount(Func<TInstance, bool> predicate)
        {
            return instances.Count(predicate);
        }

        public void Do_DestroyInstance(TInstance instance)
        {
            instances.Remove(instance);
            instance.Do_SelfDestruct();
        }

        protected void do_DestroyInstances()
        {
            TInstance[] destroying = instances.ToArray();
            instances.Clear();
            foreach (TInstance instance in destroying)
            {
                if (instance != null) instance.Do_SelfDestruct();
            }
        }

        /// <summary>
        /// The prefab comes from the prefabs the scene lists or, when it lists none, from Addressables
        /// under the same key. Returns null (after the key is logged) when no prefab has the key.
        /// </summary>
        protected TInstance do_Instantiate(SaveFileData saveData)
        {
            string key = get_PrefabKey(saveData);
            TInstance prefab;
            if (prefabs == null || prefabs.Length == 0)
            {
                prefab = Addressables.LoadAssetAsync<TInstance>(key).WaitForCompletion();
            }
            else
            {
                AddressableUtility.Get_Prefab(key, prefabs, out prefab);
            }
            if (prefab == null)
            {
                return null;
            }

            TInstance instance = Instantiate(prefab);
            instance.Do_ReadData(saveData);
            instances.Add(instance);
            return instance;
        }
    }
}
