/*
 * Shows a seasonal tree by shifting the tree material's base texture offset according to the
 * current season. OnEnable and OnDisable subscribe to and unsubscribe from EnvironmentManager's
 * season event. on_ReadFinished applies the current season right after loading, so the look is
 * correct before the next event.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    public class Instance_Decoration_Tree : Instance_Decoration
    {
        [Header("Decoration Tree")]
        [SerializeField] private Renderer treeRenderer;

        /* ---------------------------------- */
        // ENGINE
        /* ---------------------------------- */

        protected override void OnEnable()
        {
            base.OnEnable();
            EnvironmentManager.onSeasonSet.AddListener(do_SetSeason);
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            EnvironmentManager.onSeasonSet.RemoveListener(do_SetSeason);
        }

        /* ---------------------------------- */
        // VIRTUAL
        /* ---------------------------------- */

        protected override void on_ReadFinished()
        {
            base.on_ReadFinished();
            // Applies the season once after loading, since the event only reports later changes.
            do_SetSeason(EnvironmentManager.Instance.season);
        }

        /* ---------------------------------- */
        // PRIVATE
        /* ---------------------------------- */
        private void do_SetSeason(int season)
        {
            // Each season moves the texture a quarter of its width. For example, season 2 gives an
            // x offset of 0.5, with tiling kept at 1 by 1.
            float offset = 0.25f * season;
            treeRenderer.material.SetVector("_BaseMap_ST", new Vector4(1, 1, offset, 0));
        }
    }
}
