/*
 * Spawns the flock plus one 3D model per agent, then each frame steps every agent and copies its
 * 2D pose onto its model. Start calls do_SpawnBoids, which sizes both lists and places agents at
 * shuffled spawn points. Update runs Do_Simulate in list order, so later agents see the positions
 * earlier agents reached in the same frame.
 */
using SELTAVEL;
using MHUtils;
using System.Collections.Generic;
using UnityEngine;

namespace SELTAVEL
{
    public class BoidManager : MonoBehaviour
    {
        [SerializeField] private Boid boidPrefab;
        [SerializeField] private Transform boidParent;

        [SerializeField] private Instance_Horse horsePrefab;
        [SerializeField] private Transform horseParent;

        [SerializeField] private Collider2D[] edgeColliders;
        [SerializeField] private Transform[] spawnPoints;

        [SerializeField] private int spawnBoids = 10;
        [SerializeField] private float scaleFactor = 1;

        private List<Boid> boids = new List<Boid>();
        private List<Instance_Horse> horses = new List<Instance_Horse>();

        private void Start() {
            do_SpawnBoids();
        }

        private void do_SpawnBoids() {
            // Never more agents than spawn points, since each one takes its own point.
            spawnBoids = Mathf.Min(spawnBoids, spawnPoints.Length);
            Recycler.MatchCount(spawnBoids, ref boids, boidPrefab, transform);
            Recycler.MatchCount(spawnBoids, ref horses, horsePrefab, horseParent);
            
            Transform[] shuffledSpawns = spawnPoints;
            FrankRandom.Do_ShuffleArray(ref shuffledSpawns);

            for (int i = 0; i < spawnBoids; i++) {
                boids[i].Do_SetStartValues(shuffledSpawns[i].localPosition);
            }
            
            do_CopyTransforms();
        }

        private void do_CopyTransforms()
        {
            for (int i = 0; i < spawnBoids; i++)
            {
                Vector2 position = boids[i].Get_Position() * scaleFactor;

                // The 2D x,y plane maps onto the ground plane x,z, scaled by scaleFactor.
                horses[i].transform.localPosition    = new Vector3(position.x, 0, position.y);
                // Negated because the agent's heading turns counterclockwise about z, while a
                // positive y rotation turns clockwise seen from above: heading 90 (moving toward
                // -x) gives -90, facing -x.
                horses[i].transform.localEulerAngles = new Vector3(0, -boids[i].Get_Rotation(), 0);
            }
        }

        private void Update() {
            for (int i = 0; i < boids.Count; i++)
            {
                boids[i].Do_Simulate(boids);
            }
            do_CopyTransforms();
        }

    }

}
