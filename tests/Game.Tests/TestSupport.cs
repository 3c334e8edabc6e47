using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world of objects, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts with an empty engine world and its own save folder.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string dataPath;

        protected GameTest()
        {
            EngineLoop.Reset();
            dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = dataPath;
        }

        protected static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.Frame();
            }
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            if (Directory.Exists(dataPath))
            {
                Directory.Delete(dataPath, true);
            }
        }
    }
}
