/*
 * Contract for a view node that nests child views, controls visibility, alpha, interactability and
 * sibling order, and can be refreshed or unloaded.
 */
using UnityEngine;

namespace SELTAVEL.PortfolioApp
{
    public interface IView
    {
        void AddView(IView view);
        bool visible { get; set; }
        void RemoveFromHierarchy();
        float alpha { get; set; }
        bool interactable { get; set; }
        Rect rect { get; }
        void FitToParent();
        void BringForward();
        void SendBackward();
        void Unload();

        void RefreshView();
    }
}
