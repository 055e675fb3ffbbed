/*
 * Exposes an inspector-assigned backend type and MHDataCraftClient reference through read-only
 * properties, so other components can reach the configured client.
 */
using Telrevia.DataCraft.Unity;
using UnityEngine;

namespace SELTAVEL
{
    public class DataCraftClient : MonoBehaviour
    {
        [SerializeField]
        private BackendSelector.BackendType backendType;
        public BackendSelector.BackendType Type { get => backendType; }
        [SerializeField]
        private MHDataCraftClient dataCraftClient;
        public MHDataCraftClient Client { get => dataCraftClient; }
    }
}
