using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// One box of a stable: holds at most one horse at its anchor and tells the stable who is in
    /// it, so the stable can save the box.
    /// </summary>
    public class HorseArea_Stable : HorseArea
    {
        private Instance_Horse horse;

        public Instance_Stable Stable => GetComponentInParent<Instance_Stable>();

        public Instance_Horse Get_Horse() => horse;
        public ID Get_HorseID() => horse != null ? horse.Get_ID() : ID.Null;

        public override bool Get_HasRoom() => horse == null;

        /// <summary>
        /// The box takes a horse when it is empty or already holds that horse.
        /// </summary>
        public override bool Get_CanPlace(Instance_Horse horse, Vector3 worldPosition)
        {
            return this.horse == null || this.horse == horse;
        }

        public override bool Do_PlaceHorse(Instance_Horse horse, Vector3 worldPosition)
        {
            if (!Get_CanPlace(horse, worldPosition))
            {
                return false;
            }

            this.horse = horse;
            Do_SnapHorse();
            Stable.On_HorseWasPlaced(horse.Get_ID(), this);
            return true;
        }

        public override bool Do_RemoveHorse(Instance_Horse horse)
        {
            if (this.horse != horse)
            {
                return false;
            }

            this.horse = null;
            return true;
        }

        /// <summary>
        /// Puts the horse back on the box's anchor, facing the anchor's way.
        /// </summary>
        public void Do_SnapHorse()
        {
            if (horse == null)
            {
                return;
            }

            horse.transform.SetParent(horseAnchor, false);
            horse.transform.localPosition = Vector3.zero;
            horse.transform.localEulerAngles = Vector3.zero;
        }

        /// <summary>
        /// A horse that is inside starts the day standing in its box.
        /// </summary>
        public void On_StartOfDay(int day)
        {
            if (horse != null && horse.Get_IsInside(out _))
            {
                Do_SnapHorse();
            }
        }
    }
}
