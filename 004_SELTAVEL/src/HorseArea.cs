/*
 * Base for areas that can hold horses, listed through TrackInstances. Subclasses decide room,
 * placement and removal. The static lookup finds which registered area's collider bounds contain a
 * world point.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public abstract class HorseArea : TrackInstances<HorseArea>
    {
        [SerializeField] protected Transform horseAnchor = null;
        [SerializeField] private Collider collider = null;

        //------------------------------------------------------------------
        // Instance Methods
        //------------------------------------------------------------------
        public abstract bool Get_HasRoom();
        public abstract bool Get_CanPlace(Instance_Horse horse, Vector3 worldPosition);
        public abstract bool Do_PlaceHorse(Instance_Horse horse, Vector3 worldPosition);
        public abstract bool Do_RemoveHorse(Instance_Horse horse);

        bool get_OverlapsCollider(Vector3 worldPosition)
        {
            if(collider == null)
            {
                return false;
            }

            // Collider bounds are a world-space axis-aligned box, so a point inside the box but
            // outside a rotated or curved collider still counts.
            return collider.bounds.Contains(worldPosition);
        }

        //------------------------------------------------------------------
        // Statics
        //------------------------------------------------------------------
        public static bool Get_OverlappingArea(Vector3 worldPosition, out HorseArea overlappingArea)
        {
            // Returns the first match in list order, so where areas overlap the earlier-registered
            // one wins; areas without a collider never match.
            for (int i = 0; i < _instanceList.Count; i++)
            {
                if(_instanceList[i].get_OverlapsCollider(worldPosition))
                {
                    overlappingArea = _instanceList[i];
                    return true;
                }
            }

            overlappingArea = null;
            return false;
        }
    }
}
