/*
 * Component holding inspector-assigned login starters and DataCraft clients, with BackendType
 * listing the backends: NONE, Live, Test and Acceptation.
 */
using UnityEngine;


namespace SELTAVEL
{
    public class BackendSelector : MonoBehaviour
    {
        public enum BackendType
        {
            NONE,
            Live,
            Test,
            Acceptation
        }

        private const string undoTag = "Selecting backend";

        [SerializeField] private LoginStarter[] loginStarters;
        [SerializeField] private DataCraftClient[] dataCraftClients;
    }
}
