/*
 * Runs the recycler, application events and main camera in turn inside one static Run, printing
 * each result and folding every check into one flag. The pools carry over from step to step, so
 * coins stored early are the ones later retrieves hand back, and the Coin pool limit is set only
 * after those steps. The scene load comes last because it destroys the first camera and empties
 * every pool, and the closing checks rely on both.
 */
using System;
using System.Collections.Generic;
using MHUtils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Examples
{
    /// <summary>
    /// 003 recycler, application events and main camera: pooled objects come back per type and per key, a full pool
    /// destroys the extra, a scene load drops the pools; pause, focus and quit reach the listeners; the main camera is
    /// cached and follows the scene.
    /// </summary>
    public static class RecyclerExample
    {
        /// <summary> A pooled object that counts how often it was put back. </summary>
        public class Coin : MonoBehaviour, IRecyclable
        {
            /// <summary>
            /// Starts at zero on every new copy, so a count of one means the coin went through
            /// Store once.
            /// </summary>
            public int recycled;
            public void Recycle() => recycled++;
        }

        /// <summary>
        /// Returns 0 when every check passed and 1 otherwise, so the result can serve as a process
        /// exit code.
        /// </summary>
        public static int Run()
        {
            bool ok = true;
            Transform board = new GameObject("Board").transform;
            Coin prefab = new GameObject("CoinPrefab").AddComponent<Coin>();

            Console.WriteLine("-- Recycler");
            Coin a = Recycler.Retrieve(prefab, board);
            Coin b = Recycler.Retrieve(prefab, board);
            Console.WriteLine($"retrieved two new coins: {a.name}, {b.name} under {a.transform.parent.name}");
            // Store deactivates the coin, detaches it from the board and calls Recycle once, which
            // the next line prints.
            Recycler.Store(a);
            Console.WriteLine($"stored the first: active {a.gameObject.activeSelf}, parent {(a.transform.parent == null ? "none" : a.transform.parent.name)}, Recycle called {a.recycled}x");
            Coin c = Recycler.Retrieve(prefab, board);
            Console.WriteLine($"retrieved again by type: same object {c == a}, active {c.gameObject.activeSelf}");
            ok &= c == a && c.gameObject.activeSelf && a.recycled == 1;

            // Key pools are separate from the type pool. Since c already took a back, the type
            // pool is empty here, so Retrieve by type instantiates a new coin while the "gold"
            // pool returns b.
            Recycler.Store("gold", b);
            Coin fromType = Recycler.Retrieve(prefab, board);
            Coin fromKey = Recycler.Retrieve("gold", prefab, board);
            Console.WriteLine($"stored one under key \"gold\": the type pool gives a new coin ({fromType != b}), the key pool gives it back ({fromKey == b})");
            ok &= fromType != b && fromKey == b;

            List<Coin> row = null;
            // Given a null list, MatchCount builds one with five coins. The call with 2 then
            // stores the three extra coins, each with a count of one, which the reuse check reads.
            Recycler.MatchCount(5, ref row, prefab, board);
            Recycler.MatchCount(2, ref row, prefab, board);
            Coin reused = Recycler.Retrieve(prefab, board);
            Console.WriteLine($"MatchCount 5 then 2: list holds {row.Count}, the trimmed ones are pooled (next retrieve reuses one: {reused.recycled == 1})");
            ok &= row.Count == 2 && reused.recycled == 1;

            // Caps the Coin pool at one object. Of keep and extra, stored in that order, only keep
            // stays pooled and extra is destroyed.
            Recycler.CreateRecyclerData(typeof(Coin), 1);
            Coin keep = Recycler.Retrieve(prefab, board), extra = Recycler.Retrieve(prefab, board);
            Recycler.Store(keep);
            Recycler.Store(extra);
            EngineLoop.Do_Frame();
            Console.WriteLine($"pool limited to 1: the first stored is kept ({keep != null}), the extra is destroyed ({extra == null})");
            ok &= keep != null && extra == null;

            Console.WriteLine("-- ApplicationEvents");
            List<string> heard = new List<string>();
            ApplicationEvents.Instance.onPause.AddListener(() => heard.Add("pause"));
            ApplicationEvents.Instance.onFocus.AddListener(() => heard.Add("focus"));
            ApplicationEvents.Instance.onQuit.AddListener(() => heard.Add("quit"));
            // Pause with true reaches onPause, pause with false reaches onFocus, and
            // Application.Quit reaches onQuit, which gives the expected order.
            EngineLoop.Do_Broadcast("OnApplicationPause", true);
            EngineLoop.Do_Broadcast("OnApplicationPause", false);
            Application.Quit();
            Console.WriteLine($"engine sent pause(true), pause(false), quit; listeners heard: {string.Join(", ", heard)}");
            ok &= string.Join(",", heard) == "pause,focus,quit";

            Console.WriteLine("-- MainCamera");
            Camera first = do_CreateCamera("Menu Camera");
            MainCamera.UpdateCam();
            Console.WriteLine($"cached camera: {MainCamera.Cam.name}");
            ok &= MainCamera.Cam == first;
            SceneManager.Do_RegisterScene("Level", () => do_CreateCamera("Level Camera"));
            // Runs the registered builder and destroys the old scene's objects, the menu camera
            // among them. MainCamera moves to the new tagged camera without another UpdateCam.
            SceneManager.LoadScene("Level");
            Console.WriteLine($"after loading scene Level: cached camera {MainCamera.Cam.name}, the old one destroyed ({first == null})");
            ok &= MainCamera.Cam != null && MainCamera.Cam.name == "Level Camera" && first == null;
            // The load may have destroyed the prefab too, so a new one is made in that case. A
            // count of zero shows the coin was instantiated, not pooled.
            Coin afterLoad = Recycler.Retrieve(prefab == null ? new GameObject("CoinPrefab").AddComponent<Coin>() : prefab, null);
            Console.WriteLine($"the scene load dropped the pools: retrieve makes a new coin ({afterLoad.recycled == 0})");
            ok &= afterLoad.recycled == 0;

            Console.WriteLine(ok ? "recycler example: OK" : "recycler example: FAILED");
            return ok ? 0 : 1;
        }

        /// <summary>
        /// The MainCamera tag is what MainCamera looks for when it caches a camera.
        /// </summary>
        static Camera do_CreateCamera(string name)
        {
            return new GameObject(name) { tag = "MainCamera" }.AddComponent<Camera>();
        }
    }
}
