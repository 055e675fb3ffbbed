using UnityEngine;

namespace MH.SELTAVELGlobal
{
    /// <summary>
    /// The portfolio's shared data asset; the portfolio controller holds it for its views. It carries no data of
    /// its own yet.
    /// </summary>
    public class PortfolioDataAsset : ScriptableObject
    {
    }
}
