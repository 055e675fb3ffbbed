/*
 * Gives the doghouse a fresh dog at its spawn point at the start of each day, or whenever
 * Do_KickStartDog is called. do_CreateDog destroys any previous dog first. It then asks
 * CharacterManager for a dog and places it, makes it interactable and starts its behavior in the
 * callback.
 */
using NaughtyAttributes;
using UnityEngine;

namespace SELTAVEL
{
    public class Instance_Doghouse : Instance_Building
    {
        [Header("Doghouse")]
        [SerializeField] private Transform spawnPoint;

        private CharacterInstance_Dog dog;

        public void Do_KickStartDog()
        {
            do_CreateDog();
        }

        public override void On_StartOfDay(int day)
        {
            base.On_StartOfDay(day);

            do_CreateDog();
        }

       
        /// <summary>
        /// The dog field is only assigned inside the callback, so it stays null until
        /// CharacterManager hands the dog over. The lambda parameter hides the field, which is why
        /// the callback uses this.dog.
        /// </summary>
        private void do_CreateDog()
        {
            if (dog != null)
            {
                // Destroying the old dog first prevents a second dog each time the method runs.
                dog.Do_SelfDestruct();
                dog = null;
            }

            CharacterManager.Instance.Get_Character(CharacterIdentity.Dog, (CharacterInstance_Dog dog) =>
            {
                this.dog = dog;
                dog.CharacterModel.transform.position = spawnPoint.position;
                dog.CharacterModel.transform.forward = spawnPoint.forward;

                dog.CharacterModel.Do_SetInteractable(true);

                dog.Do_StartBehaviour();
            });
        }
    }
}
