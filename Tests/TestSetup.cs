using System;
using System.IO;
using Xunit;

// The engine stand-in is one static world, as the engine is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary> Gives each test class a fresh engine world and its own data folder. </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "engine-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("ENGINE_DATA_PATH", dataPath);
            Directory.CreateDirectory(dataPath);
            UnityEngine.PlayerPrefs.Do_Reload();
            UnityEngine.EngineLoop.Do_Reset();
        }

        public void Dispose()
        {
            UnityEngine.EngineLoop.Do_Reset();
            if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
        }
    }
}
