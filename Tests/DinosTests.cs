/*
 * Tests two dinosaur behaviours in scenes built from bare GameObjects, each run by stepping the
 * engine loop. The wander test seeds the random generator, adds flat ground, an 8 by 8 area and
 * one dinosaur with stats, wander and surface rotation, then checks on every frame that it stays
 * inside the area and on the ground. The rotation test puts a dinosaur above a tilted box and
 * checks, after one frame, that it sits on the slope's top face facing its old heading.
 */
using Beldato.Dinos;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> 001: the dinosaurs wander their area on the ground, and the ground rotation follows the surface. </summary>
    public class DinosTests : EngineTest
    {
        /// <summary>
        /// The size is the collider's local size, so a box 1 thick centred at y = -0.5 has its top
        /// face at y = 0.
        /// </summary>
        static BoxCollider make_ground(Vector3 position, Quaternion rotation, Vector3 size)
        {
            BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
            ground.size = size;
            ground.transform.position = position;
            ground.transform.rotation = rotation;
            return ground;
        }

        [Fact]
        public void A_dinosaur_wanders_inside_its_area_on_the_ground()
        {
            // A fixed seed makes the wander targets, and so the checked path, the same on every
            // run.
            Random.InitState(7);
            make_ground(new Vector3(0f, -0.5f, 0f), Quaternion.identity, new Vector3(40f, 1f, 40f));
            Dino_WanderManager area = new GameObject("Area").AddComponent<Dino_WanderManager>();
            area.areaSize = new Vector3(8f, 0f, 8f);
            GameObject dino = new GameObject("Dino");
            // It starts 3 above the ground, yet the ground check runs from the first frame, so the
            // test expects the drop to the surface to finish within that frame.
            dino.transform.position = new Vector3(1f, 3f, -2f);
            dino.AddComponent<Dino_AIStats>().walkSpeed = 2f;
            dino.AddComponent<Dino_WanderScript>();
            dino.AddComponent<Dino_SurfaceRotation>();

            float travelled = 0f;
            // Starting the distance count at the ground point below the start keeps that first
            // drop out of the distance travelled.
            Vector3 last = new Vector3(1f, 0f, -2f);
            for (int frame = 0; frame < 20 * 64; frame++)
            {
                EngineLoop.Do_Frame();
                Vector3 p = dino.transform.position;
                Assert.True(area.Get_Contains(p), $"left the area at {p}");
                Assert.True(Mathf.Abs(p.y) < 0.001f, $"off the ground at {p}");
                travelled += Vector3.Distance(last, p);
                last = p;
            }
            // Without this a dinosaur that never moved would pass every check inside the loop.
            Assert.True(travelled > 5f, $"travelled only {travelled}");
            // The area must list exactly one creature, and it must be this dinosaur's wander
            // script.
            Assert.Same(dino.GetComponent<Dino_WanderScript>(), Assert.Single(area.Get_Creatures()));
        }

        [Fact]
        public void The_rotation_follows_a_tilted_ground_and_keeps_the_heading()
        {
            // A 20° turn about x tilts the top face, so the surface normal is no longer world up.
            BoxCollider slope = make_ground(new Vector3(0f, -0.5f, 0f), Quaternion.Euler(20f, 0f, 0f), new Vector3(20f, 1f, 20f));
            GameObject dino = new GameObject("Dino");
            dino.transform.position = new Vector3(2f, 4f, 3f);
            dino.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
            // With alignSpeed at 0 the test expects the full alignment after a single frame.
            dino.AddComponent<Dino_SurfaceRotation>().alignSpeed = 0f;

            EngineLoop.Do_Frame();

            Vector3 up = slope.transform.up;
            Assert.True(dino.GetComponent<Dino_SurfaceRotation>().Get_IsGrounded());
            Assert.True(Vector3.Angle(dino.transform.up, up) < 0.1f, $"up {dino.transform.up} vs slope {up}");
            // On the slope's top face: the point lies in the face's plane, straight below where it started.
            Vector3 top = slope.transform.TransformPoint(new Vector3(0f, 0.5f, 0f));
            // A zero dot product with the normal means the offset from the face's centre lies in
            // the face's plane.
            Assert.True(Mathf.Abs(Vector3.Dot(dino.transform.position - top, up)) < 0.001f);
            // x and z are unchanged, so the dinosaur was moved straight down along world y and not
            // along the slope's normal.
            Assert.True(Mathf.Abs(dino.transform.position.x - 2f) < 0.001f && Mathf.Abs(dino.transform.position.z - 3f) < 0.001f);
            // Heading kept: seen from above it still faces 30°.
            Vector3 f = dino.transform.forward;
            // Atan2(x, z) is the heading seen from above, measured from +z toward +x; 30° matches
            // the starting Euler y, within 0.5°.
            Assert.True(Mathf.Abs(Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg - 30f) < 0.5f);
        }
    }
}
