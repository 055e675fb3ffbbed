/*
 * Builds a small physics scene with two wandering dinosaurs and steps the engine loop one
 * simulated second at a time for 30 seconds. It returns exit code 0 only if four things hold;
 * otherwise it returns 1. Both dinosaurs must end more than one unit from their starts, measured
 * horizontally. Both must stay inside the wander area and on the ground at every check. Both must
 * be registered with the area. Calls are detected as changes in each audio manager's play count,
 * and positions are printed every fifth second.
 */
using System;
using Beldato.Common;
using Beldato.Dinos;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// 001: two dinosaurs wander a 20 x 20 area on a wide ground box with a ramp in it, following the
    /// ground and calling now and then. Prints where they are every five seconds and each sound played.
    /// </summary>
    public static class DinosExample
    {
        public static int Run()
        {
            // The loop is reset and the seed fixed before anything is created, so draws from
            // UnityEngine.Random repeat from run to run.
            EngineLoop.Do_Reset();
            UnityEngine.Random.InitState(2024);

            // Ground: a wide flat box whose top is at y = 0, and a box tilted 10° about z rising out of it.
            GameObject ground = new GameObject("Ground");
            // A box 1 high centred at y = -0.5 spans y -1..0, so its top face is the ground level
            // y = 0.
            ground.AddComponent<BoxCollider>().size = new Vector3(60f, 1f, 60f);
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            GameObject ramp = new GameObject("Ramp");
            ramp.AddComponent<BoxCollider>().size = new Vector3(30f, 2f, 30f);
            ramp.transform.position = new Vector3(2.1f, -1f, 0f);
            // The ramp's 2-high box centred at y = -1 has its top at y = 0 before turning. Turned
            // 10° about z, that face tilts up toward +x, rising about tan 10° ≈ 0.18 per unit. It
            // leaves the ground near x ≈ 2.
            ramp.transform.rotation = Quaternion.Euler(0f, 0f, 10f);

            Dino_WanderManager area = new GameObject("WanderArea").AddComponent<Dino_WanderManager>();
            area.areaSize = new Vector3(20f, 0f, 20f);
            // Both dinosaurs start at y = 3, above every collider.
            GameObject[] dinos = { make_dino(area, "Rex", new Vector3(-4f, 3f, 2f), 2f, "roar", "stomp"), make_dino(area, "Trike", new Vector3(3f, 3f, -5f), 1f, "grunt", "snort") };
            Vector3[] starts = new Vector3[dinos.Length];
            // Starts are flattened to y = 0, so the final test measures horizontal travel only,
            // not the drop onto the ground.
            for (int i = 0; i < dinos.Length; i++) starts[i] = new Vector3(dinos[i].transform.position.x, 0f, dinos[i].transform.position.z);

            bool allInside = true, allGrounded = true;
            int[] heard = new int[dinos.Length];
            for (int second = 1; second <= 30; second++)
            {
                EngineLoop.Do_RunSeconds(1f);
                for (int i = 0; i < dinos.Length; i++)
                {
                    Dino_AudioManager audio = dinos[i].GetComponent<Dino_AudioManager>();
                    // A call is reported only when the count differs from the one stored a second
                    // earlier. If it rose by more than one, only the last clip is named.
                    if (audio.playCount != heard[i]) Console.WriteLine($"t={Time.time,5:F1}s  {dinos[i].name} calls: {audio.lastClip.name}");
                    heard[i] = audio.playCount;
                    // These flags latch: one failed check in any second keeps them false for the
                    // rest of the run.
                    allInside &= area.Get_Contains(dinos[i].transform.position);
                    // Grounded needs both the component's own verdict and a raycast gap under 0.01
                    // units.
                    allGrounded &= dinos[i].GetComponent<Dino_SurfaceRotation>().Get_IsGrounded() && get_ground_distance(dinos[i].transform) < 0.01f;
                    if (second % 5 == 0) print_dino(dinos[i], area);
                }
            }

            bool moved = true;
            for (int i = 0; i < dinos.Length; i++)
            {
                Vector3 p = dinos[i].transform.position;
                // Example: Rex starting at (-4, 3, 2) and ending at (-4.5, 0, 2.8) has moved about
                // 0.94 and fails this test.
                moved &= Vector3.Distance(starts[i], new Vector3(p.x, 0f, p.z)) > 1f;
            }
            Console.WriteLine($"moved: {moved}, always inside the area: {allInside}, always on the ground: {allGrounded}, registered: {area.Get_Creatures().Count}");
            return moved && allInside && allGrounded && area.Get_Creatures().Count == dinos.Length ? 0 : 1;
        }

        /// <summary> A dinosaur as its prefab holds it: stats, wandering, ground following and sounds on one object. </summary>
        static GameObject make_dino(Dino_WanderManager area, string name, Vector3 position, float speed, params string[] sounds)
        {
            GameObject dino = new GameObject(name);
            // Parenting with worldPositionStays false and then setting the world position leaves
            // the dino at the given point, whatever the area's transform.
            dino.transform.SetParent(area.transform, false);
            dino.transform.position = position;
            dino.AddComponent<Dino_AIStats>().walkSpeed = speed;
            dino.AddComponent<Dino_WanderScript>();
            dino.AddComponent<Dino_SurfaceRotation>();
            Dino_AudioManager audio = dino.AddComponent<Dino_AudioManager>();
            audio.clips = Array.ConvertAll(sounds, s => AudioClip.Do_Create(s, 1.2f));
            audio.minInterval = 3f;
            audio.maxInterval = 8f;
            return dino;
        }

        static float get_ground_distance(Transform dino)
        {
            // The ray starts 5 units above the dino and reaches 50 down, finding the first
            // collider below that point. With no hit the result is float.MaxValue, which fails the
            // 0.01 test. A dino at y 0.004 over ground at 0 gives 0.004.
            return Physics.Raycast(dino.position + Vector3.up * 5f, Vector3.down, out RaycastHit hit, 50f) ? Mathf.Abs(hit.point.y - dino.position.y) : float.MaxValue;
        }

        static void print_dino(GameObject dino, Common_WanderManager area)
        {
            Vector3 p = dino.transform.position;
            // Tilt is the angle between the dino's up and world up: 0 on flat ground, about 10
            // when its up matches the ramp's face normal.
            float tilt = Vector3.Angle(dino.transform.up, Vector3.up);
            string state = dino.GetComponent<Dino_WanderScript>().Get_IsIdle() ? "idle" : "walking to " + dino.GetComponent<Dino_WanderScript>().Get_Target().ToString("F1");
            Console.WriteLine($"t={Time.time,5:F1}s  {dino.name,-5} at {p.ToString("F2")}  tilt {tilt,4:F1}°  in area: {area.Get_Contains(p)}  {state}");
        }
    }
}
