/*
 * At the start of each day, places the lawnmower character at the spawn point facing the spawn
 * point's forward direction and starts its behavior.
 */
using UnityEngine;

namespace SELTAVEL
{
    public class Instance_LawnmowerBase : Instance_Building
    {
        [Header("Lawnmower base")]
        [SerializeField] private Transform spawnPoint;

        public override void On_StartOfDay(int day)
        {
            base.On_StartOfDay(day);

            var lawnmower = CharacterManager.Instance.Get_Character<CharacterInstance_Lawnmower>(CharacterIdentity.Lawnmower);
            lawnmower.CharacterModel.transform.position = spawnPoint.position;
            lawnmower.CharacterModel.transform.forward = spawnPoint.forward;
            lawnmower.Do_StartBehaviour();
        }
    }
}
