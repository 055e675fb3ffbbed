/*
 * Schedules character models to appear at given game times, and hands out standing slots and
 * straight paths on the grid. CharacterManager queues entries in a heap ordered by spawn time. A
 * coroutine started in Awake checks that heap every frame, spawns at most one due entry, then
 * waits a random 0.5 to 3 seconds, so characters due at the same time arrive staggered. The slot
 * grid records which CharacterInstance holds each cell of slotArea: a request takes a cell, and
 * Do_ReturnCharacterSlot frees it.
 */
using MHUtils;
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// One queued spawn: the instance already exists and gets its model only when Do_Spawn runs.
    /// </summary>
    public class CharacterSpawnEntry : IHeapItem<CharacterSpawnEntry>, IComparable<CharacterSpawnEntry>
    {
        // Private vars
        private GameTime spawnTime;
        private CharacterInstance characterInstance;
        private CharacterModel characterModelPrefab;
        private Action<CharacterInstance> onSpawned;

        public int heapIndex { get; set; }
        public GameTime SpawnTime => spawnTime;


        public CharacterSpawnEntry(GameTime spawnTime, CharacterInstance characterInstance, CharacterModel characterModelPrefab, Action<CharacterInstance> onSpawned)
        {
            this.spawnTime = spawnTime;
            this.characterInstance = characterInstance;
            this.characterModelPrefab = characterModelPrefab;
            this.onSpawned = onSpawned;
        }

        public int CompareTo(CharacterSpawnEntry other)
        {
            // The subtraction is reversed so that an earlier spawn time compares greater; for
            // example, this at 540 steps and other at 600 gives 60. The spawn loop relies on the
            // first heap item being the earliest.
            return other.spawnTime.Get_TotalMinuteSteps() - spawnTime.Get_TotalMinuteSteps();
        }

        public void Do_Spawn()
        {
            // No parent is given, so the model is created at the scene root, unlike the immediate
            // Get_Character overloads.
            CharacterModel createdModel = UnityEngine.Object.Instantiate(characterModelPrefab);

            createdModel.Do_ResetCharacter();

            characterInstance.Do_SetModel(createdModel);
            onSpawned?.Invoke(characterInstance);
        }
    }

    public class CharacterSpawner : Singleton<CharacterSpawner>
    {
        // Const vars
        public const int spawnY = -42;


        // Serialized vars
        [SerializeField] private GridObjectMovement entranceArea;
        [SerializeField] private GridObjectMovement slotArea;

        // Debug vars
        [ShowNonSerializedField] private int spawnQueueCount;

        // Private vars
        private CharacterInstance[,] characterSlots;
        private Heap<CharacterSpawnEntry> spawnHeap = new(50);


        protected override void Awake()
        {
            base.Awake();

            // Slots must exist before any request; Do_RequestCharacterSlot_PositionOnly returns
            // false while they are null.
            do_InitializeSlots();

            StartCoroutine(routine_SpawnQueue());
        }

        public void Do_SpawnCharacter(GameTime spawnTime, CharacterInstance instance, CharacterModel modelPrefab, Action<CharacterInstance> onSpawned)
        {
            var entry = new CharacterSpawnEntry(spawnTime, instance, modelPrefab, onSpawned);
            spawnHeap.Do_Add(entry);

            spawnQueueCount = spawnHeap.Get_Count(); // For debugging purposes, we store this here
        }

        private IEnumerator routine_SpawnQueue()
        {
            float waitTime = 0f;
            while (true)
            {
                // Yielding first makes each pass of the loop one frame.
                yield return null;

                if (Singleton<TimeManager>.Instance.IsTimePaused)
                {
                    continue;
                }
                if (Singleton<TimeManager>.Instance.TimeMultiplier == 0f)
                {
                    continue;
                }

                // The gap counts down in unscaled frame time, and only on frames where the game
                // clock is running.
                if (waitTime > 0f)
                {
                    waitTime -= Time.deltaTime;
                    continue;
                }

                if (spawnHeap.Get_Count() == 0)
                {
                    continue;
                }
                // Only the earliest entry is tested; if it is not due yet, no later entry can be
                // due either.
                if (spawnHeap.Do_PeekFirst().SpawnTime.Get_IsAfter(Singleton<TimeManager>.Instance.CurrentTime))
                {
                    continue;
                }

                var entry = spawnHeap.Do_RemoveFirst();
                spawnQueueCount = spawnHeap.Get_Count(); // For debugging purposes, we store this here
                // The entry is removed before Do_Spawn runs, so the inspector count already
                // excludes it.
                entry.Do_Spawn();

                waitTime = UnityEngine.Random.Range(.5f, 3f);
            }
        }

        [Button("Log queue")]
        private void test_LogQueue()
        {
            spawnHeap.Do_Iterate(item => Debug.Log($"Item: {item.heapIndex}, {item.SpawnTime.Get_StringClockStyle()}"));
        }


        #region Entrances & Paths
        public IEnumerable<Vector2Int> Get_EntrancePoints()
        {
            return entranceArea.Get_GridArea().Get_GridPoints();
        }
        /// <summary>
        /// Picks a random entrance cell and builds the upward path from the spawn row to it, so the
        /// path ends at the entrance.
        /// </summary>
        public bool Get_EntrancePath(out IEnumerable<Vector2Int> path)
        {
            Vector2Int entrance = FrankRandom.Get_RandomEntry(Get_EntrancePoints().ToArray());
            path = get_Path(entrance);
            return path != null;
        }
        public bool Get_ExitPath(Vector2Int entrancePoint, out IEnumerable<Vector2Int> path)
        {
            path = get_Path(entrancePoint);
            if (path == null)
            {
                return false;
            }
            // Reversed so that the exit walk starts at the given point and ends on the spawn row.
            path = path.Reverse();
            return true;
        }
        /// <summary>
        /// Reserves a free slot for the character and returns the path up to it; on failure nothing
        /// is reserved and path is null.
        /// </summary>
        public bool Do_RequestCharacterSlot(CharacterInstance character, out IEnumerable<Vector2Int> path)
        {
            if (!Do_RequestCharacterSlot_PositionOnly(character, out Vector2Int gridPosition))
            {
                path = null;
                return false;
            }

            path = get_Path(gridPosition);
            return true;
        }
        public bool Do_RequestCharacterSlot_PositionOnly(CharacterInstance character, out Vector2Int gridPosition)
        {
            if (characterSlots == null)
            {
                gridPosition = default;
                return false;
            }
            if (!get_CharacterSlot(character, out gridPosition))
            {
                gridPosition = default;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Frees the first cell holding this character. Returns false for a null character, before
        /// slots are initialized, or when the character holds no slot.
        /// </summary>
        public bool Do_ReturnCharacterSlot(CharacterInstance character)
        {
            if (character == null)
            {
                return false;
            }
            if (characterSlots == null)
            {
                return false;
            }

            Vector2Int characterSlotsSize = new(characterSlots.GetLength(0), characterSlots.GetLength(1));
            for (int x = 0; x < characterSlotsSize.x; x++)
            {
                for (int y = 0; y < characterSlotsSize.y; y++)
                {
                    if (characterSlots[x, y] != character)
                    {
                        continue;
                    }

                    characterSlots[x, y] = null;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps x fixed and adds every row from spawnY up to endPoint.y inclusive. For example,
        /// endPoint (3, -40) gives (3, -42), (3, -41), (3, -40), and an endPoint below the spawn
        /// row gives an empty set.
        /// </summary>
        private IEnumerable<Vector2Int> get_Path(Vector2Int endPoint)
        {
            HashSet<Vector2Int> path = new();

            // Walk the point all the way up so that all characters can reach all points regardless of it being in a room
            for (int y = spawnY; y <= endPoint.y; y++)
            {
                path.Add(new Vector2Int(endPoint.x, y));
            }

            return path;
        }
        /// <summary>
        /// Gathers every free cell in slotArea's local coordinates, picks one at random and marks
        /// it as held by the character. It then shifts the cell by the area's grid position, so
        /// local (1, 2) in an area at (10, -5) becomes (11, -3). Indexing assumes characterSlots
        /// still matches the current area size.
        /// </summary>
        private bool get_CharacterSlot(CharacterInstance character, out Vector2Int gridPosition)
        {
            GridArea gridArea = slotArea.Get_GridArea();
            Vector2Int areaSize = gridArea.areaSize;

            HashSet<Vector2Int> slotsAvailable = new();
            for (int x = 0; x < areaSize.x; x++)
            {
                for (int y = 0; y < areaSize.y; y++)
                {
                    if (characterSlots[x, y] != null)
                    {
                        continue;
                    }

                    slotsAvailable.Add(new Vector2Int(x, y));
                }
            }

            if (slotsAvailable.Count == 0)
            {
                gridPosition = new Vector2Int();
                return false;
            }

            int chosenSlotIndex = UnityEngine.Random.Range(0, slotsAvailable.Count);
            gridPosition = slotsAvailable.ElementAt(chosenSlotIndex);
            characterSlots[gridPosition.x, gridPosition.y] = character;
            gridPosition = gridPosition + gridArea.gridPosition;
            return true;
        }
        #endregion

        /// <summary>
        /// Sized once from slotArea's size, with every slot starting empty.
        /// </summary>
        private void do_InitializeSlots()
        {
            Vector2Int slotSize = slotArea.Get_GridArea().areaSize;
            characterSlots = new CharacterInstance[slotSize.x, slotSize.y];
        }
    }
}
