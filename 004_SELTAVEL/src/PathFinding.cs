/*
 * Grid A* pathfinding that runs each search on its own thread and reports results back on the main
 * thread. PathFinding caches a blocked-cell mask and a path-tile mask, builds a fresh PathNode
 * array per request, and creates a PathFindingJob whose constructor immediately launches a worker
 * thread. Update polls the jobs every frame and invokes a finished job's callback before dropping
 * it. Do_Initialize must run before any request, because node building reads both masks.
 * Rebuilding either mask restarts every pending job on new nodes, and jobs read the grid origin
 * and size from the singleton, which each node build overwrites.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using MHUtils;
using UnityEngine.Assertions;
using UnityEngine.UIElements;
using UnityEngine;

namespace SELTAVEL
{

    public class PathFinding : Singleton<PathFinding>
    {
        /// <summary>
        /// Extra cost added when entering a cell. Tiles in the path mask cost pathMovementPenalty
        /// and all others cost grassMovementPenalty, on top of the 10/14 step cost from
        /// Get_Distance.
        /// </summary>
        public const int pathMovementPenalty = 0;
        public const int grassMovementPenalty = 5;

        // cached
        private GridAreaBlocker blocker;
        /// <summary>
        /// Indexed [x, y] from the grid's min point, the same as the node array in get_PathNodes;
        /// true marks a path tile.
        /// </summary>
        private bool[,] pathMask;

        // variables
        public Vector2Int minGridPoint { get; private set; }
        /// <summary>
        /// minGridPoint and gridSize are rewritten by every get_PathNodes call and read by job
        /// threads to turn grid coordinates into array indices.
        /// </summary>
        public Vector2Int gridSize { get; private set; }

        /// <summary>
        /// Usable only after Do_UpdateBlockedMask has created the blocker.
        /// </summary>
        public bool Get_IsPointBlocked(Vector2Int gridPosition) => blocker.Get_IsPointBlocked(gridPosition);

        public void Do_Initialize()
        {
            Do_UpdateBlockedMask();
            Do_UpdatePathMask();
        }

        public void Do_UpdateBlockedMask()
        {
            // Builds a new blocker from the current grid, lets grid objects mark their cells, then
            // restarts pending searches so they stop using the old walkability.
            blocker = new GridAreaBlocker(GridManager.Instance.Grid);
            GridObject.Get_BlockedMask(true, ref blocker);

            do_ResetJobs();
        }
        public void Do_UpdatePathMask()
        { 
            // Restarting jobs here makes pending searches pick up the new path and grass costs.
            pathMask = Tile_Instance.Get_TileMask(GridManager.Instance.Grid);

            do_ResetJobs();
        }

        /// <summary>
        /// Null or empty targets report null synchronously; otherwise the result arrives later
        /// through Update, on the main thread.
        /// </summary>
        public void Do_FindPath(Action<IEnumerable<PathNode>> onComplete, bool invertMovementPenalties, Vector2Int fromPosition, params Vector2Int[] toPositions)
        {
            if (toPositions == null || toPositions.Length == 0)
            {
                onComplete?.Invoke(null);
                return;
            }

            // Inverting swaps the two penalties, so path tiles cost 5 and grass costs 0, and the
            // cheapest route then favours grass over paths.
            int pathMP = invertMovementPenalties ? grassMovementPenalty : pathMovementPenalty;
            int grassMP = invertMovementPenalties ? pathMovementPenalty : grassMovementPenalty;

            // Each job gets its own node array, so concurrent searches never share gCost, hCost or
            // parent values.
            PathFindingJob job = new (onComplete, pathMP, grassMP, fromPosition, toPositions, get_PathNodes(pathMP, grassMP));
            jobs.Add(job);
        }

        /// <summary>
        /// Pending jobs in request order; Update removes them as they finish.
        /// </summary>
        List<PathFindingJob> jobs = new();
        public void Do_FindClosestBuilding(Action<IEnumerable<PathNode>, Instance_Building> onComplete, bool invertMovementPenalties, Vector2Int fromPosition, params Instance_Building[] buildings)
        {
            // All buildings' entrances are pooled into one multi-target search, and buildingDict
            // maps each entrance collection back to its building.
            List<Vector2Int> gridEntrances = new();
            Dictionary<IEnumerable<Vector2Int>, Instance_Building> buildingDict = new();

            foreach (var building in buildings)
            {
                building.Get_EntranceGridPoints(out var points);
                if (points == null || points.Count() == 0)
                {
                    // A building without entrances still gets a dictionary entry keyed by an empty
                    // array, but it adds no targets.
                    points = new Vector2Int[0];
                }
                gridEntrances.AddRange(points);
                buildingDict.Add(points, building);
            }

            Do_FindPath(path => {
                if (path == null)
                {
                    onComplete?.Invoke(null, null);
                    return;
                }

                // The path ends on the reached end node, and that node's position is one of the
                // entrance points. An empty path means the start was already an entrance.
                Vector2Int target = path.Count() == 0 ? fromPosition : path.Last().gridPosition;

                // The building whose entrances contain the end cell is the one that was reached.
                foreach (var kvp in buildingDict)
                {
                    if (kvp.Key.Contains(target))
                    {
                        onComplete?.Invoke(path, kvp.Value);
                        return;
                    }
                }

                // Reached only when the end cell matches no building's entrances; the caller then
                // gets nulls, as for a failed search.
                Debug.LogError("Weird pathfinding error..");
                onComplete?.Invoke(null, null);

            }, invertMovementPenalties, fromPosition, gridEntrances.ToArray());
        }

        /// <summary>
        /// Builds a stepwise list of cells without any obstacle check. It takes one cell per step
        /// along a row or column, and a three-leg elbow when the points differ on both axes. For
        /// example, (0,0) to (0,3) with includeFromPosition false gives (0,1), (0,2), (0,3).
        /// </summary>
        public IEnumerable<Vector2Int> Do_FindSimplePath(Vector2Int fromPosition, Vector2Int toPosition, bool includeFromPosition)
        {
            List<Vector2Int> simplePath = new List<Vector2Int>();

            if (includeFromPosition)
            {
                simplePath.Add(fromPosition);
            }

            // When the start and target are the same cell, the target is appended and returned
            // without stepping.
            if (fromPosition == toPosition)
            {
                simplePath.Add(toPosition);
                return simplePath;
            }

            Vector2Int cpoint = fromPosition;

            if (cpoint.x == toPosition.x)
            {
                // Vertical line
                do
                {
                    cpoint.y = MoveTowards(cpoint.y, toPosition.y, 1);
                    simplePath.Add(cpoint);

                } while (cpoint.y != toPosition.y);

                return simplePath;
            }

            if (cpoint.y == toPosition.y)
            {
                // Horizontal line
                do
                {
                    cpoint.x = MoveTowards(cpoint.x, toPosition.x, 1);
                    simplePath.Add(cpoint);

                } while (cpoint.x != toPosition.x);

                return simplePath;
            }

            // Diagonal line
            Vector2Int puntoInMezzo = new Vector2Int(Mathf.RoundToInt(Mathf.Lerp(cpoint.x, toPosition.x, 0.5f)),
                                                       Mathf.RoundToInt(Mathf.Lerp(cpoint.y, toPosition.y, 0.5f)));

            // For (0,0) to (4,2) the midpoint is (2,1), and the second branch gives punto1 (0,1)
            // and punto2 (4,1). The three legs then produce (0,1), then (1,1) to (4,1), then
            // (4,2).
            Vector2Int punto1;
            Vector2Int punto2;

            // Scegli quale percorso intraprendere tra orizzontale/verticale o verticale/orizzontale
            if (Mathf.Abs(toPosition.x - toPosition.x) > Mathf.Abs(toPosition.y - toPosition.y))
            {
                // Horizontal-first elbow: along the start row to the midpoint column, across rows
                // in that column, then along the target row.
                punto1 = new Vector2Int(puntoInMezzo.x, cpoint.y);
                punto2 = new Vector2Int(puntoInMezzo.x, toPosition.y);
            }
            else
            {
                // Vertical-first elbow: along the start column to the midpoint row, across that
                // row, then along the target column.
                punto1 = new Vector2Int(cpoint.x, puntoInMezzo.y);
                punto2 = new Vector2Int(toPosition.x, puntoInMezzo.y);
            }

            // Calcola il percorso dal punto di partenza al primo punto
            simplePath.AddRange(Do_FindSimplePath(fromPosition, punto1, false));
            // Calcola il percorso dal primo punto al secondo punto
            simplePath.AddRange(Do_FindSimplePath(punto1, punto2, false));
            // Calcola il percorso dal secondo punto al punto di arrivo
            simplePath.AddRange(Do_FindSimplePath(punto2, toPosition, false));

            // Every leg is built with includeFromPosition false, so the joint cells punto1 and
            // punto2 each appear once.
            return simplePath;
        }

        /// <summary>
        /// Moves one integer toward target by at most maxDelta and never past it. For example,
        /// current 2 and target 5 give distance 3, a signed delta of 1 and a result of 3; current 2
        /// and target -4 give 1.
        /// </summary>
        private int MoveTowards(int current, int target, int maxDelta)
        {
            int distance = target - current;

            if (distance == 0)
            {
                return current;
            }

            // Gives the step the sign of the gap; ClosestToZero then picks the smaller magnitude,
            // so a gap shorter than the step lands exactly on target.
            maxDelta = maxDelta * Mathf.Clamp(distance, -1, 1);

            return current + ClosestToZero(distance, maxDelta);
        }
        private int ClosestToZero(int a, int b)
        {
            return Mathf.Abs(a) < Mathf.Abs(b) ? a : b;
        }

        private PathNode[,] get_PathNodes(int pathMovementPenalty, int grassMovementPenalty)
        {
            // gridSize is max minus min, so the node array covers min inclusive to max exclusive
            // on each axis; for example, min (-5,-5) and max (5,5) give a 10 x 10 array.
            GridManager.Instance.Grid.Get_GridInfo(out Vector2Int minPoint, out Vector2Int maxPoint);
            gridSize = maxPoint - minPoint;
            minGridPoint = minPoint;
            var nodes = new PathNode[gridSize.x, gridSize.y];
            Vector2Int position = default;

            for (int x = 0; x < gridSize.x; x++)
            {
                position.x = minPoint.x + x;
                for (int y = 0; y < gridSize.y; y++)
                {
                    position.y = minPoint.y + y;
                    // Nodes carry grid coordinates, not array indices. The within-grid flag and
                    // the penalty of 1 passed here are overwritten on the next two lines, so
                    // walkability comes only from the blocker and cost only from the path mask.
                    nodes[x, y] = new(GridManager.Instance.Grid.Get_IsPointWithinGrid(position), position.x, position.y, 1);
                    nodes[x, y].isWalkable = !blocker.Get_IsPointBlocked(position);
                    nodes[x, y].movementPenalty = pathMask[x, y] ? pathMovementPenalty : grassMovementPenalty;
                }
            }

            return nodes;
        }
        /// <summary>
        /// Replaces every pending job with a new one built on fresh nodes, keeping its callback,
        /// penalties, start and already-filtered targets. Each new job's thread starts in its
        /// constructor, and each old job is told to quit, so its callback is dropped.
        /// </summary>
        private void do_ResetJobs()
        {
            if (jobs.Count == 0)
            {
                return;
            }

            List<PathFindingJob> refreshedJobs = new();
            foreach (var job in jobs)
            {
                refreshedJobs.Add(new PathFindingJob(job.OnComplete, job.PathMovementPenalty, job.GrassMovementPenalty, job.FromPosition, job.ToPositions, get_PathNodes(job.PathMovementPenalty, job.GrassMovementPenalty)));
                job.Do_QuitJob();
            }
            jobs = refreshedJobs;
        }

        /// <summary>
        /// Scratch slot reused by the Update loop.
        /// </summary>
        private PathFindingJob _job;
        private void Update()
        {
            // Stepping i back after RemoveAt keeps the job that shifted into slot i from being
            // skipped.
            for (int i = 0; i < jobs.Count; i++)
            {
                _job = jobs[i];
                // Error jobs end with HasFoundPath true but IsSearching false, so they are also
                // removed here. Those jobs have already invoked and cleared their callback in
                // do_StartJob, so it does not run again.
                if (!_job.IsSearching && _job.HasFoundPath)
                {
                    _job.OnComplete?.Invoke(_job.FoundPath);
                    jobs.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    /// <summary>
    /// One A* search with its own node array. The constructor validates the endpoints and starts a
    /// worker thread, and results are published through FoundPath, HasFoundPath and IsSearching for
    /// PathFinding.Update to collect.
    /// </summary>
    public class PathFindingJob
    {
        public Action<IEnumerable<PathNode>> OnComplete { get; private set; }
        public int PathMovementPenalty { get; private set; }
        public int GrassMovementPenalty { get; private set; }
        public Vector2Int FromPosition { get; private set; }
        /// <summary>
        /// A set, so duplicate targets, such as entrance cells listed twice, collapse into one.
        /// </summary>
        public HashSet<Vector2Int> ToPositions { get; private set; }
        /// <summary>
        /// Holds the cells from the first step after the start up to and including the reached
        /// target. It is empty when the start is itself a target, and null when the search failed,
        /// found no path or was aborted.
        /// </summary>
        public IEnumerable<PathNode> FoundPath { get; private set; }
        public bool HasFoundPath { get; private set; }
        public bool IsSearching { get; private set; }

        private PathNode[,] pathNodes;
        private System.Threading.Thread thread;

        public PathFindingJob(Action<IEnumerable<PathNode>> onComplete, int pathMovementPenalty, int grassMovementPenalty, Vector2Int fromPosition, Vector2Int toPosition, PathNode[,] nodes)
        {
            OnComplete = onComplete;
            PathMovementPenalty = pathMovementPenalty;
            GrassMovementPenalty = grassMovementPenalty;
            FromPosition = fromPosition;
            ToPositions = new() { toPosition };
            pathNodes = nodes;

            do_StartJob();
        }
        public PathFindingJob(Action<IEnumerable<PathNode>> onComplete, int pathMovementPenalty, int grassMovementPenalty, Vector2Int fromPosition, IEnumerable<Vector2Int> toPositions, PathNode[,] nodes)
        {
            OnComplete = onComplete;
            PathMovementPenalty = pathMovementPenalty;
            GrassMovementPenalty = grassMovementPenalty;
            FromPosition = fromPosition;
            ToPositions = new(toPositions);
            pathNodes = nodes;

            do_StartJob();
        }
        /// <summary>
        /// Clearing the callback means this job never reports a result, and clearing IsSearching
        /// makes the worker loop exit at its next check.
        /// </summary>
        public void Do_QuitJob()
        {
            OnComplete = null;
            IsSearching = false;
        }

        // Is valid point
        private bool get_IsValidPoint(int x, int y)
        {
            // Check if point is within min grid point and max grid point initialized in pathfinding class
            return
                x >= PathFinding.Instance.minGridPoint.x &&
                x < PathFinding.Instance.minGridPoint.x + PathFinding.Instance.gridSize.x &&
                y >= PathFinding.Instance.minGridPoint.y &&
                y < PathFinding.Instance.minGridPoint.y + PathFinding.Instance.gridSize.y;
        }

        /// <summary>
        /// Converts grid coordinates to array indices and needs a point inside the array's range;
        /// for example, with min (-5,-5) the cell (0,2) maps to [5, 7].
        /// </summary>
        private PathNode get_Node(int x, int y)
        {
            return pathNodes[x - PathFinding.Instance.minGridPoint.x, y - PathFinding.Instance.minGridPoint.y];
        }

        // Do start job
        private void do_StartJob()
        {
            // Runs inside the constructor, so the caller's callback receives null before
            // Do_FindPath has even added the job to the list.
            void on_Error()
            {
                Debug.LogError("Beginning or end position is outside of grid");
                FoundPath = null;
                HasFoundPath = true;
                OnComplete?.Invoke(null);
                OnComplete = null;
            }

            if (!GridManager.Instance.Grid.Get_IsPointWithinGrid(FromPosition))
            {
                on_Error();
                return;
            }

            // Targets outside the grid are dropped rather than failing the job; only a set with no
            // valid target is an error.
            HashSet<Vector2Int> validPositions = new();
            foreach(var toPosition in ToPositions)
            {
                if (GridManager.Instance.Grid.Get_IsPointWithinGrid(toPosition))
                {
                    validPositions.Add(toPosition);
                }
            }

            ToPositions = validPositions;

            if (ToPositions.Count == 0)
            {
                on_Error();
                return;
            }

            // The flags are set before the thread starts, so Update never treats a job that is
            // still starting as finished.
            HasFoundPath = false;
            IsSearching = true;
            thread = new(do_FindPath);
            thread.Start();
        }
        private void do_FindPath()
        {
            PathNode currentNode;
            // Each job's array is freshly built, so the start node's gCost is 0 and no cost or
            // parent state leaks in from earlier searches.
            PathNode startNode = get_Node(FromPosition.x, FromPosition.y);
            HashSet<PathNode> endNodes = new();

            foreach (var point in ToPositions)
            {
                endNodes.Add(get_Node(point.x, point.y));
            }

            // Capacity for every cell in the grid is enough, because a node sits in the open set
            // at most once.
            Heap<PathNode> openNodes = new(PathFinding.Instance.gridSize.x * PathFinding.Instance.gridSize.y);
            HashSet<PathNode> closedNodes = new();

            // Relaxes one straight neighbour: out-of-range, blocked and closed cells are skipped,
            // then the new route is taken if the cell is not yet open or the route is cheaper.
            void do_CheckNeighbor(Vector2Int direction)
            {
                //check if it's valid point
                int neighbours_index_x = currentNode.gridX + direction.x;
                int neighbours_index_y = currentNode.gridY + direction.y;

                if (!get_IsValidPoint(neighbours_index_x, neighbours_index_y))
                {
                    return;
                }

                PathNode neighbour = get_Node(neighbours_index_x, neighbours_index_y);

                //check if it's walkable
                if (!neighbour.isWalkable)
                {
                    return;
                }


                //check if node is allready checked
                if (closedNodes.Contains(neighbour))
                {
                    return;
                }

                //calculates movement cost to neighbour
                int movementCostToNeighbour = currentNode.gCost + currentNode.Get_Distance(neighbour) + neighbour.movementPenalty;
                // Every gCost starts at 0, so the cheaper-route test only matters for cells
                // already open, and a newly seen cell always takes the computed cost. For example,
                // a straight step from gCost 20 onto a grass cell costs 20 + 10 + 5 = 35.
                if (movementCostToNeighbour >= neighbour.gCost && openNodes.Get_Contains(neighbour))
                {
                    return;
                }

                neighbour.gCost = movementCostToNeighbour;
                // The heuristic is the 10/14 distance to the nearest target, which lets one search
                // serve all targets at once.
                neighbour.hCost = int.MaxValue;
                foreach (var endNode in endNodes)
                {
                    neighbour.hCost = Mathf.Min(neighbour.hCost, neighbour.Get_Distance(endNode));
                }
                neighbour.parent = currentNode;
                
                // add it to open list
                if (openNodes.Get_Contains(neighbour))
                {
                    // An open cell whose cost just dropped must be repositioned in the heap rather
                    // than added a second time.
                    openNodes.Do_UpdateItem(neighbour);
                    return;
                }
                openNodes.Do_Add(neighbour);
            }

            // A diagonal move is allowed only when both side cells next to the shared corner are
            // walkable, so paths never slip past a blocked corner.
            void do_CheckDiagonal(Vector2Int directionA, Vector2Int directionB)
            {
                // Check if it's a valid point
                int neighbours_index_x = currentNode.gridX + directionA.x + directionB.x;
                int neighbours_index_y = currentNode.gridY + directionA.y + directionB.y;

                if (!get_IsValidPoint(neighbours_index_x, neighbours_index_y))
                {
                    return;
                }

                PathNode neighbour = get_Node(neighbours_index_x, neighbours_index_y);

                // Check if it's walkable
                if (!neighbour.isWalkable)
                {
                    return;
                }

                // Check if node is already checked
                if (closedNodes.Contains(neighbour))
                {
                    return;
                }

                // Check if the polygon can actually fit on the cell
                PathNode left = get_Node(currentNode.gridX + directionA.x, currentNode.gridY + directionA.y);
                // Check if it's walkable
                if (!left.isWalkable)
                {
                    return;
                }

                // The grid is a rectangle and the diagonal cell already passed get_IsValidPoint,
                // so both side cells are in range as well.
                PathNode right = get_Node(currentNode.gridX + directionB.x, currentNode.gridY + directionB.y);
                // Check if it's walkable
                if (!right.isWalkable)
                {
                    return;
                }

                // Calculates movement cost to neighbour
                int movementCostToNeighbour = currentNode.gCost + currentNode.Get_Distance(neighbour) + neighbour.movementPenalty + Mathf.Max(left.movementPenalty, right.movementPenalty);
                // The diagonal cost also adds the higher penalty of the two side cells; for
                // example, from gCost 0 onto a grass diagonal between two grass cells the cost is
                // 0 + 14 + 5 + 5 = 24.
                if (movementCostToNeighbour >= neighbour.gCost && openNodes.Get_Contains(neighbour))
                {
                    return;
                }

                neighbour.gCost = movementCostToNeighbour;
                neighbour.hCost = int.MaxValue;
                foreach (var endNode in endNodes)
                {
                    neighbour.hCost = Mathf.Min(neighbour.hCost, neighbour.Get_Distance(endNode));
                }
                neighbour.parent = currentNode;

                // Add it to open list
                if (openNodes.Get_Contains(neighbour))
                {
                    openNodes.Do_UpdateItem(neighbour);
                    return;
                }
                openNodes.Do_Add(neighbour);
            }

            // Follows parent links from the reached target back to the start, leaving the start
            // out, then reverses the result into start-to-target order.
            void do_RetracePath()
            {
                HashSet<PathNode> path = new();

                // Retrace back from end node to start node (parents)
                while (currentNode != startNode)
                {
                    path.Add(currentNode);
                    currentNode = currentNode.parent;
                }

                FoundPath = path.Reverse();
            }

            // currentNode is shared with the local functions above, and each loop pass reassigns
            // it before they run.
            openNodes.Do_Add(startNode);

            while (openNodes.Get_Count() > 0)
            {
                // Checked once per expanded node, so Do_QuitJob stops the thread within one
                // iteration, and the job then reports null.
                if (!IsSearching)
                {
                    Debug.LogError("Searching has been aborted");
                    FoundPath = null;
                    HasFoundPath = true;
                    return;
                }

                currentNode = openNodes.Do_RemoveFirst();
                
                // A node is closed as soon as it leaves the heap, so it is never expanded twice.
                closedNodes.Add(currentNode);

                //checks if it's the end of the path
                if (endNodes.Contains(currentNode))
                {
                    // The first target removed from the heap is the one reached most cheaply among
                    // all targets.
                    do_RetracePath();

                    HasFoundPath = true;
                    IsSearching = false;
                    return;
                }

                // Straight neighbours come first, then the four diagonals, starting at up-right
                // and going clockwise.
                do_CheckNeighbor(Vector2Int.up);
                do_CheckNeighbor(Vector2Int.right);
                do_CheckNeighbor(Vector2Int.down);
                do_CheckNeighbor(Vector2Int.left);
                do_CheckDiagonal(Vector2Int.up, Vector2Int.right);
                do_CheckDiagonal(Vector2Int.right, Vector2Int.down);
                do_CheckDiagonal(Vector2Int.down, Vector2Int.left);
                do_CheckDiagonal(Vector2Int.left, Vector2Int.up);
            }

            // If we get all the way here, there is no path
            FoundPath = null;
            // The open set is empty: every reachable cell was expanded without meeting a target.
            HasFoundPath = true;
            IsSearching = false;
        }
    }

    /// <summary>
    /// Search node keyed by grid coordinates; its costs and parent are mutated by the owning job's
    /// worker thread.
    /// </summary>
    public class PathNode : IHeapItem<PathNode>
    {
        public bool isWalkable;
        public int gridX;
        public int gridY;
        public Vector2Int gridPosition { get => new Vector2Int(gridX, gridY); }
        public int movementPenalty;

        public int gCost;
        public int hCost;

        public int fCost { get => gCost + hCost; }
        public PathNode parent;

        public PathNode(bool isWalkable, int gridX, int gridY, int movementPenalty, int gCost, int hCost)
        {
            this.isWalkable = isWalkable;
            this.gridX = gridX;
            this.gridY = gridY;
            this.movementPenalty = movementPenalty;

            this.gCost = gCost;
            this.hCost = hCost;
        }

        public PathNode(bool isWalkable, int gridX, int gridY, int movementPenalty)
        {
            this.isWalkable = isWalkable;
            this.gridX = gridX;
            this.gridY = gridY;
            this.movementPenalty = movementPenalty;

            gCost = 0;
            hCost = 0;
        }

        /// <summary>
        /// Backing store for heapIndex, which the heap reads and writes as it moves the node.
        /// </summary>
        private int _heapIndex;
        public int heapIndex
        {
            get { return _heapIndex; }
            set { _heapIndex = value; }
        }

        /// <summary>
        /// Negated so that a lower fCost, and on ties a lower hCost, compares as greater; for
        /// example, fCost 30 against 34 gives -1, which is returned as 1.
        /// </summary>
        public int CompareTo(PathNode other)
        {
            int compare = fCost.CompareTo(other.fCost);
            if (compare == 0)
            {
                compare = hCost.CompareTo(other.hCost);
            }
            return -compare;
        }

        /// <summary>
        /// Octile distance scaled by 10, with 14 per diagonal step and 10 per straight step; for
        /// example, dx 3 and dy 1 give 14 * 1 + 10 * 2 = 34.
        /// </summary>
        public int Get_Distance(PathNode toNode)
        {
            int distanceX = Mathf.Abs(gridX - toNode.gridX);
            int distanceY = Mathf.Abs(gridY - toNode.gridY);

            if (distanceX > distanceY)
            {
                return 14 * distanceY + 10 * (distanceX - distanceY);
            }
            return 14 * distanceX + 10 * (distanceY - distanceX);
        }
    } 
}
