using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The grazing area of a paddock: holds up to maxHorseCount horses, counting reserved spots. A
    /// reserved horse walks out at the next minute step, and every horse goes back in at the start
    /// of the next day.
    /// </summary>
    public class HorseArea_Outside : HorseArea
    {
        [SerializeField] private int maxHorseCount = 4;

        private List<Instance_Horse> horses = new List<Instance_Horse>();
        private List<Instance_Horse> reservedHorses = new List<Instance_Horse>();

        public int Get_MaxHorseCount() => maxHorseCount;
        public int Get_HorseCount() => horses.Count;

        public override bool Get_HasRoom() => horses.Count + reservedHorses.Count < maxHorseCount;
        public bool Get_CanReserveSpot() => Get_HasRoom();

        public override bool Get_CanPlace(Instance_Horse horse, Vector3 worldPosition)
        {
            return horses.Contains(horse) || reservedHorses.Contains(horse) || Get_HasRoom();
        }

        public bool Do_ReserveSlot(Instance_Horse horse)
        {
            if (horse == null || !Get_HasRoom() || horses.Contains(horse) || reservedHorses.Contains(horse))
            {
                return false;
            }

            reservedHorses.Add(horse);
            return true;
        }

        /// <summary>
        /// Keeps the horse where it was dropped, at the anchor's height, and gives it its outside
        /// time.
        /// </summary>
        public override bool Do_PlaceHorse(Instance_Horse horse, Vector3 worldPosition)
        {
            if (!Get_CanPlace(horse, worldPosition))
            {
                return false;
            }

            reservedHorses.Remove(horse);
            if (!horses.Contains(horse))
            {
                horses.Add(horse);
            }

            horse.transform.SetParent(horseAnchor, true);
            horse.transform.position = new Vector3(worldPosition.x, horseAnchor.position.y, worldPosition.z);
            horse.Do_MarkAsOutside();
            return true;
        }

        public override bool Do_RemoveHorse(Instance_Horse horse)
        {
            reservedHorses.Remove(horse);
            return horses.Remove(horse);
        }

        public void On_MinuteStep()
        {
            foreach (Instance_Horse horse in reservedHorses.ToArray())
            {
                // A horse destroyed since its reservation gives up its spot.
                if (horse == null)
                {
                    reservedHorses.Remove(horse);
                    continue;
                }

                horse.Do_RemoveOutside();
                horse.Do_PlaceOutside(this);
                Do_PlaceHorse(horse, horseAnchor.position);
            }
        }

        public void On_StartOfDay(int day)
        {
            reservedHorses.Clear();

            foreach (Instance_Horse horse in horses.ToArray())
            {
                if (horse != null)
                {
                    horse.Do_BringInside();
                }
            }
            horses.Clear();
        }
    }
}
