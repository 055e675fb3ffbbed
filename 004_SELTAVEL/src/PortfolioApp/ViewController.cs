using UnityEngine;

namespace SELTAVEL.PortfolioApp
{
    /// <summary>
    /// Base of the screen controllers that fill and drive a set of views.
    /// </summary>
    public abstract class ViewController : MonoBehaviour
    {
    }
}
