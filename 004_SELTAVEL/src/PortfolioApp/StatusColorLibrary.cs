using UnityEngine;

namespace SELTAVEL.PortfolioApp
{
    /// <summary>
    /// The background and text colours of each lesson status, as shown in the sidebar and the status line.
    /// </summary>
    public class StatusColorLibrary : ScriptableObject
    {
        public StatusViewColorPair notStarted;
        public StatusViewColorPair started;
        public StatusViewColorPair busy;
        public StatusViewColorPair sent;
        public StatusViewColorPair resultRed;
        public StatusViewColorPair resultGreener;
    }
}
