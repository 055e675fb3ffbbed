/*
 * Tints the road's grass to the current season and tints it again whenever EnvironmentManager
 * announces a new season.
 */
using MHUtils;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace SELTAVEL
{
    public class Env_Road : MonoBehaviour
    {
        [SerializeField]
        private Renderer grassRenderer;
        [SerializeField]
        private Color[] grassColors;

        private void Start()
        {
            EnvironmentManager.onSeasonSet.AddListener(do_SetSeason);
            do_SetSeason(Singleton<EnvironmentManager>.Instance.season);
        }

        private void OnDestroy()
        {
            EnvironmentManager.onSeasonSet.RemoveListener(do_SetSeason);
        }

        private void do_SetSeason(int season)
        {
            // Clamping keeps the index between 0 and 3, so a season of 5 uses grassColors[3];
            // grassColors therefore needs four entries.
            season = Mathf.Clamp(season, 0, 3);
            grassRenderer.material.color = grassColors[season];
        }
    }
}
