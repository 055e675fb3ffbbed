/*
 * Wraps an int identifier in a serializable value type where 0 stands for null, and finds items in
 * IIdentifiable collections by it. Get_Match walks the collection in order, skips null entries and
 * returns the first item whose ID equals this one. A null ID or a null collection yields false and
 * default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    [Serializable]
    public struct ID : IEquatable<ID>
    {
        public const string idKey = "id";
        public const int nullValue = 0;

        [SerializeField] private int id;

        public ID(int id)
        {
            this.id = id;
        }

        public bool Get_IsNull()
        {
            return id == nullValue;
        }

        public int Get_IntValue()
        {
            return id;
        }

        /// <summary>
        /// A null ID equals nothing, not even ID.Null, so a null ID never finds a match in
        /// Get_Match.
        /// </summary>
        public bool Equals(ID other)
        {
            if (this.Get_IsNull())
            {
                return false;
            }

            return id == other.id;
        }

        public bool Get_Match<T>(IEnumerable<T> collection, out T match) where T : IIdentifiable
        {
            return Get_Match<T>(this, collection, out match);
        }

        public static ID Null { get { return new ID(nullValue); } }

        public static bool Get_Match<T>(ID id, IEnumerable<T> collection, out T match) where T : IIdentifiable
        {
            if (id.Get_IsNull() || collection == null)
            {
                match = default;
                return false;
            }

            foreach (var t in collection)
            {
                if (t == null)
                {
                    continue;
                }

                if (t.Get_ID().Equals(id))
                {
                    match = t;
                    return true;
                }
            }

            match = default;
            return false;
        }
    }
}
