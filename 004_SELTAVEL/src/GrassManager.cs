/*
 * Grows overgrown grass patches on free grid cells, tracks them and saves their positions. At the
 * start of each day, new grass taken from the Recycler is placed on a random share of the
 * unblocked cells, capped per day. Clicking a patch plays a sound and returns it to the Recycler,
 * and building over cells removes the patches under them. Positions are saved as one string
 * through a SavableString; Do_ReadData clears the current patches before spawning the loaded ones.
 * grassList is the record of live patches used for counting, appeal and saving.
 */
using MHUtils;
using NaughtyAttributes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    public class GrassManager : Singleton<GrassManager>, IStartOfDay
    {
        public const string dataKey = "grass";
        public const string grassStringKey = "positions";

        private const float minDailyGrassPercentage = 0.01f;
        private const float maxDailyGrassPercentage = 0.1f;
        private const int maxGrassPerDay = 5;

        [SerializeField]
        private OvergrownGrass grassPrefab;
        [SerializeField]
        private Transform grassParent;
        [SerializeField]
        private AudioClip cutSound;
        /// <summary>
        /// Holds the encoded positions passed between ReadWriteUtility and the string helpers at
        /// the end of this class; it is filled just before a write and just after a read.
        /// </summary>
        private SavableString grassString = new SavableString(grassStringKey, "");
        private List<OvergrownGrass> grassList = new List<OvergrownGrass>();

        public int GrassCount => grassList.Count;

        public void Do_ReadData(SaveFile saveFile)
        {
            // Clearing first stops the loaded grass from adding to whatever grass is already in
            // the scene.
            Do_RemoveAllGrass();

            ReadWriteUtility.Do_ReadData(dataKey, this, saveFile);
            IEnumerable<Vector2Int> grassPositions = do_ReadGrassString(grassString.value);
            do_CreateGrass(grassPositions);
        }

        public void Do_WriteData(SaveFile saveFile)
        {
            IEnumerable<Vector2Int> grassPositions = get_GrassPositions();
            grassString.value = do_WriteGrassString(grassPositions);

            ReadWriteUtility.Do_WriteData(dataKey, this, saveFile);
        }

        public int Get_Appeal()
        {
            // Every three patches lower appeal by about one: 7 patches give -2.33, rounded to -2,
            // and 8 give -2.67, rounded to -3.
            return Mathf.RoundToInt(grassList.Count / -3f);
        }

        public IEnumerable<Vector2Int> Get_GrassPositions()
        {
            // A set, so patches sharing a cell are reported once, unlike the list that the save
            // path uses.
            HashSet<Vector2Int> gridPositions = new HashSet<Vector2Int>();

            for (int i = 0; i < grassList.Count; i++)
            {
                GridArea gridArea = grassList[i].Movement.Get_GridArea();
                gridPositions.Add(gridArea.gridPosition);
            }

            return gridPositions;
        }

        public IEnumerable<OvergrownGrass> Get_Grass()
        {
            // Returns a copy, so callers can loop over it while patches are removed from
            // grassList.
            return grassList.ToArray();
        }

        private IEnumerable<Vector2Int> get_GrassPositions()
        {
            List<Vector2Int> gridPositions = new List<Vector2Int>();

            foreach (OvergrownGrass grass in grassList)
            {
                gridPositions.Add(grass.Movement.Get_GridArea().gridPosition);
            }

            return gridPositions;
        }

        private void do_CreateGrass(IEnumerable<Vector2Int> positions)
        {
            if (positions == null || positions.Count() == 0)
            {
                return;
            }

            // The loop below reads positions by index up to grassList.Count, so it needs
            // MatchCount to leave one patch per position.
            Recycler.MatchCount(positions.Count(), ref grassList, grassPrefab, grassParent);

            for (int i = 0; i < grassList.Count; i++)
            {
                grassList[i].Movement.Do_SetGridPosition(positions.ElementAt(i));
                grassList[i].Do_SetGrass(on_GrassClicked);
            }
        }

        [Button("Remove all grass")]
        [ContextMenu("Remove all grass")]
        public void Do_RemoveAllGrass()
        {
            Recycler.Store(ref grassList);
        }

        private IEnumerable<Vector2Int> get_FreePoints()
        {
            List<Vector2Int> freePoints = new List<Vector2Int>();

            Vector2Int minimum, maximum;
            MHUtils.Singleton<GridManager>.Instance.Grid.Get_GridInfo(out minimum, out maximum);

            // The scan covers cells from minimum up to but not including maximum: a minimum of
            // (0,0) and a maximum of (3,2) give 6 cells, with x from 0 to 2 and y from 0 to 1.
            Vector2Int size = maximum - minimum;
            GridAreaBlocker blockedGrid = new GridAreaBlocker(MHUtils.Singleton<GridManager>.Instance.Grid);

            // Both masks are marked into the same blocker, so a cell is free only if neither grid
            // objects nor tiles block it.
            GridObject.Get_BlockedMask(false, ref blockedGrid);
            Tile_Instance.Get_BlockedMask(ref blockedGrid);

            // Vector2Int is a struct, so reusing one variable works here: each Add stores a copy.
            Vector2Int gridPosition = new Vector2Int();
            for (int x = 0; x < size.x; x++)
            {
                gridPosition.x = minimum.x + x;
                for (int y = 0; y < size.y; y++)
                {
                    gridPosition.y = minimum.y + y;

                    if (blockedGrid.Get_IsPointBlocked(gridPosition) == false)
                    {
                        freePoints.Add(gridPosition);
                    }
                }
            }

            // Shuffling lets callers take the first N entries as random free cells.
            FrankRandom.Do_ShuffleList(ref freePoints);

            return freePoints;
        }

        [Button("Add grass")] private void do_AddGrass() => On_StartOfDay(0);

        public void Do_AddGrass(int amount)
        {
            IEnumerable<Vector2Int> freePoints = get_FreePoints();
            do_AddNewGrass(freePoints, amount);
        }

        public void On_StartOfDay(int day)
        {
            IEnumerable<Vector2Int> freePoints = get_FreePoints();

            // The share is a random 1% to 10% of the free cells, capped at maxGrassPerDay. For
            // example, 200 free cells at 4% give 8, capped to 5, while 30 cells at 4% give 1.2,
            // rounded to 1.
            int newGrassCount = Mathf.RoundToInt(freePoints.Count() * UnityEngine.Random.Range(minDailyGrassPercentage, maxDailyGrassPercentage));
            newGrassCount = Mathf.Min(newGrassCount, maxGrassPerDay);

            do_AddNewGrass(freePoints, newGrassCount);
        }

        private void do_AddNewGrass(IEnumerable<Vector2Int> freePoints, int newGrassCount)
        {
            List<OvergrownGrass> newGrassList = new List<OvergrownGrass>();
            Recycler.MatchCount(newGrassCount, ref newGrassList, grassPrefab, grassParent);

            int count = freePoints.Count();
            for (int i = 0; i < newGrassCount; i++)
            {
                // If there are fewer free cells than requested, placement stops here and an error
                // is logged.
                if (i >= count)
                {
                    Debug.LogError(i);
                    break;
                }

                newGrassList[i].Movement.Do_SetGridPosition(freePoints.ElementAt(i));
                newGrassList[i].Do_SetGrass(on_GrassClicked);
            }
            grassList.AddRange(newGrassList);
        }

        public bool Do_RemoveGrass(Vector2Int gridPosition)
        {
            for (int i = 0; i < grassList.Count; i++)
            {
                if (grassList[i].Movement.Get_GridArea().gridPosition != gridPosition)
                {
                    continue;
                }

                OvergrownGrass grass = grassList[i];
                // Only the first patch on that cell is removed, and this path destroys the object
                // outright, whereas a click returns it to the Recycler.
                grassList.Remove(grass);
                grass.Do_SelfDestruct();

                return true;
            }

            return false;
        }

        public bool Do_RemoveGrass(GridObject underGridObject)
        {
            GridArea gridArea = underGridObject.Movement.Get_GridArea();
            foreach (Vector2Int point in gridArea.Get_GridPoints())
            {
                Do_RemoveGrass(point);
            }

            // Returns true whether or not any patch was found under the object.
            return true;
        }

        private void on_GrassClicked(OvergrownGrass grass)
        {
            AudioManager.Do_Play(cutSound, AudioManager.Channel.SFX, grass.transform.position, 1f, 1f);

            if (grassList.Contains(grass) == true)
            {
                grassList.Remove(grass);
            }

            Recycler.Store(grass);
        }

        public static string do_WriteGrassString(IEnumerable<Vector2Int> positions)
        {
            string save = string.Empty;

            if (positions == null || positions.Count() == 0)
            {
                return save;
            }

            int length = positions.Count();
            for (int i = 0; i < length; i++)
            {
                Vector2Int point = positions.ElementAt(i);
                // Each cell is written as x#y and cells are separated by %, so (3,4) and (-1,2)
                // become 3#4%-1#2 with no trailing separator.
                save += string.Join('#', point.x, point.y);
                if (i == length - 1)
                {
                    break;
                }
                save += "%";
            }

            return save;
        }

        public static IEnumerable<Vector2Int> do_ReadGrassString(string grassString)
        {
            List<Vector2Int> points = new List<Vector2Int>();

            if (string.IsNullOrWhiteSpace(grassString) == true)
            {
                return points;
            }

            string[] lines = grassString.Split('%');
            foreach (string line in lines)
            {
                string[] data = line.Split('#');
                // A malformed entry is logged and skipped instead of stopping the load, so 3#4%bad
                // yields just (3,4).
                if (data.Length != 2)
                {
                    Debug.LogError(line);
                    continue;
                }
                if (int.TryParse(data[0], out int x) == false || int.TryParse(data[1], out int y) == false)
                {
                    Debug.LogError(line);
                    continue;

                }

                points.Add(new Vector2Int(x, y));
            }

            return points;
        }
    }
}
