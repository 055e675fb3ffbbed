/*
 * Tests the square-grid path job on a 6 by 5 grid. The search runs through the engine loop and is
 * throttled by a static step allowance that grows each frame. One grid has a wall with a gap at
 * the top, the other walls in the target completely. Each test checks the job's result flags, its
 * path and the state it ends in.
 */
using System;
using System.Linq;
using MHUtils;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> 003 square-grid path finding over the loop. </summary>
    public class MHUtils_PathFindingTests : EngineTest
    {
        /// <summary>
        /// x runs 0 to 5 and y 0 to 4; a square listed in walls is marked unwalkable.
        /// </summary>
        static PathNodeSqr[,] make_Grid(Vector2Int[] walls)
        {
            PathNodeSqr[,] nodes = new PathNodeSqr[6, 5];
            for (int x = 0; x < 6; x++)
                for (int y = 0; y < 5; y++)
                    nodes[x, y] = new PathNodeSqr(x, y) { isWalkable = !walls.Contains(new Vector2Int(x, y)) };
            return nodes;
        }

        static PathFindingJobSqr run_Job(PathNodeSqr[,] nodes, Vector2Int to)
        {
            // The allowance is static and shared by every job, so it goes back to 0 before each
            // search; the frame condition then raises it by 2 each frame, for up to 200 frames.
            PathFindingJobSqr.allowedSteps = 0;
            PathFindingJobSqr job = new PathFindingJobSqr(new Vector2Int(0, 2), to, Vector2Int.zero, nodes);
            Awaitable search = job.Do_FindPath();
            Assert.True(EngineLoop.Do_RunUntil(() => { PathFindingJobSqr.allowedSteps += 2; return search.IsCompleted; }, 200));
            return job;
        }

        [Fact]
        public void The_job_finds_a_path_around_walls_and_none_when_the_target_is_walled_off()
        {
            // A wall at x = 2 from y = 0 to 3: the way from (0,2) to (5,2) goes over the top at y = 4.
            Vector2Int[] wall = Enumerable.Range(0, 4).Select(y => new Vector2Int(2, y)).ToArray();
            PathFindingJobSqr job = run_Job(make_Grid(wall), new Vector2Int(5, 2));

            Assert.True(job.hasFoundPath);
            Vector2Int[] path = job.foundPath.Select(n => n.gridPosition).ToArray();
            Assert.Equal(new Vector2Int(5, 2), path[^1]);
            Assert.Contains(new Vector2Int(2, 4), path);
            Assert.DoesNotContain(path, p => wall.Contains(p));
            Vector2Int previous = new Vector2Int(0, 2);
            foreach (Vector2Int p in path)
            {
                // Every step moves to one of the eight neighbours, diagonals included; the first
                // node is already one step from the start, so the start is not part of the path.
                Assert.Equal(1, Math.Max(Math.Abs(p.x - previous.x), Math.Abs(p.y - previous.y)));
                previous = p;
            }
            Assert.Equal(6, path.Length);

            // The target (5,2) ringed by walls.
            Vector2Int[] ring = { new(4, 1), new(4, 2), new(4, 3), new(5, 1), new(5, 3) };
            // These five squares are every neighbour of (5,2) inside the grid, so it can't be
            // reached even diagonally.
            PathFindingJobSqr walledOff = run_Job(make_Grid(ring), new Vector2Int(5, 2));
            Assert.False(walledOff.hasFoundPath);
            // A failed search leaves no path behind and the job no longer searching.
            Assert.Null(walledOff.foundPath);
            Assert.False(walledOff.isSearching);
        }
    }
}
