using System;
using System.Collections;
using System.Linq;
using MHUtils;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// 003 square-grid path finding: PathFindingJobSqr searches a grid of PathNodeSqr with the heap, a few steps per
    /// frame of the loop, finds a way around the walls, and reports none when the target is walled off.
    /// </summary>
    public static class PathFindingExample
    {
        const int StepsPerFrame = 4;

        public static int Run()
        {
            // Rows top to bottom: S start, E end, # wall.
            bool found = do_Search("path around the walls", new[]
            {
                "...#....",
                ".#.#.##.",
                "S#...#.E",
                ".####...",
            });
            bool walledOff = !do_Search("target walled off", new[]
            {
                "...#.###",
                ".#.#.#..",
                "S#...#.E",
                ".####.##",
            });
            Console.WriteLine(found && walledOff ? "path finding: OK" : "path finding: FAILED");
            return found && walledOff ? 0 : 1;
        }

        static bool do_Search(string title, string[] rows)
        {
            int width = rows[0].Length, height = rows.Length;
            PathNodeSqr[,] nodes = new PathNodeSqr[width, height];
            Vector2Int start = default, end = default;
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    char c = rows[height - 1 - y][x];
                    nodes[x, y] = new PathNodeSqr(x, y) { isWalkable = c != '#' };
                    if (c == 'S') start = new Vector2Int(x, y);
                    if (c == 'E') end = new Vector2Int(x, y);
                }

            // The jobs share a step budget: the loop grants a few more steps each frame.
            PathFindingJobSqr.allowedSteps = 0;
            Coroutine budget = Coroutines.PlayCoroutine(routine_GrantSteps());
            PathFindingJobSqr job = new PathFindingJobSqr(start, end, Vector2Int.zero, nodes);
            Awaitable search = job.Do_FindPath();
            int startFrame = Time.frameCount;
            EngineLoop.Do_RunUntil(() => search.IsCompleted, 1000);
            Coroutines.StopCoroutine(budget);

            Console.WriteLine($"-- {title}: from {start} to {end}, searched over {Time.frameCount - startFrame} frames");
            for (int y = height - 1; y >= 0; y--)
            {
                char[] line = rows[height - 1 - y].ToCharArray();
                for (int x = 0; x < width; x++)
                    if (line[x] == '.' && job.hasFoundPath && job.foundPath.Any(n => n.gridX == x && n.gridY == y)) line[x] = '*';
                Console.WriteLine("   " + new string(line));
            }
            Console.WriteLine(job.hasFoundPath
                ? $"found a path of {job.foundPath.Length} steps: {string.Join(" ", job.foundPath.Select(n => n.gridPosition))}"
                : "no path");
            return job.hasFoundPath;
        }

        static IEnumerator routine_GrantSteps()
        {
            while (true)
            {
                PathFindingJobSqr.allowedSteps += StepsPerFrame;
                yield return null;
            }
        }
    }
}
