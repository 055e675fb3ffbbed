/*
 * Keeps the scene's seasonal look in step with the calendar and forwards fence, tree and gate
 * upkeep to their components. Do_SetSeason pushes a season index to the ground plane and to each
 * tree cluster. It then shifts the texture offset on the season materials and raises the static
 * onSeasonSet event. It is driven by save loading, by the start-of-day event on the first day of a
 * month, and by the inspector slider in the editor, and it ignores a repeat of the current season.
 */
using NaughtyAttributes;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine;
using MHUtils;

namespace SELTAVEL
{
    public class EnvironmentManager : Singleton<EnvironmentManager>, IStartOfDay
    {
        [field: SerializeField, ReadOnly]
        public static UnityEvent<int> onSeasonSet { get; private set; } = new();

        [SerializeField]
        private Env_Tree_Cluster[] treeClusters;
        [SerializeField]
        private GridSubPlane[] subGrids;
        [SerializeField]
        private Env_FenceManager fenceManager;
        [SerializeField]
        private Env_Gate gate;   

        [SerializeField]
        private Env_Plane plane;

        [field: SerializeField, ReadOnly]
        public int season { get; private set; } = -1;
        [SerializeField, Range(0, 3), OnValueChanged(nameof(do_SetSeason))]
        private int setSeason;

        [SerializeField]
        private Material[] seasonMaterials;

        private void Start()
        {
            TimeManager.onStartOfDay.AddListener(On_StartOfDay);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Unsubscribes so the start-of-day event stops calling into this destroyed object.
            TimeManager.onStartOfDay.RemoveListener(On_StartOfDay);
        }

        public void Do_SetSeason(int season)
        {
            if (this.season == season)
            {
                return;
            }
            this.season = season;
            plane.Do_ForceSeason(season);

            foreach (var cluster in treeClusters)
            {
                cluster.Do_SetSeason(season);
            }

            // _BaseMap_ST holds tiling in xy and offset in zw. Tiling stays 1 x 1 while the
            // horizontal offset moves a quarter per season; for example, season 2 gives 0.5. Every
            // renderer sharing these materials sees the change.
            float offsetBy = 0.25f * season;
            foreach(var material in seasonMaterials)
            {
                material.SetVector("_BaseMap_ST", new Vector4(1f, 1f, offsetBy, 0f));
            }

            onSeasonSet.Invoke(season);
        }

        public void Do_ReadData(SaveFile saveFile)
        {
            // The current month is used directly as the season index.
            Do_SetSeason(TimeManager.Instance.CurrentDate.month);
            gate.Do_SetGate();
        }

        public void Do_RebuildFence(IEnumerable<GridArea> gridAreas)
        {
            fenceManager.Do_SetFence(gridAreas);
        }

        public void Do_CheckAreTreesInsideGrid()
        {
            foreach (var cluster in treeClusters)
            {
                cluster.Do_CheckAreTreesInsideGrid();
            }
        }

        public void On_StartOfDay(int day)
        {
            // Only day index 0 of a month can change the season; every other day returns here.
            if (TimeManager.Instance.CurrentDate.day != 0)
            {
                return;
            }
            Do_SetSeason(TimeManager.Instance.CurrentDate.month);
        }

        [Button("Generate trees")]
        void do_GenerateTrees()
        {
        }

        [Button("Check sub grids")]
        void do_CheckSubGrids()
        {
            foreach(var cluster in treeClusters)
            {
                cluster.Do_CheckSubGrids(subGrids);
            }
        }

        private void do_SetSeason()
        {
            Do_SetSeason(setSeason);
        }
    }
}
