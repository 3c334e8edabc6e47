// Starts the game on the stand-ins: `Host [frames] [--online]`. With --online the client talks to the
// server that the shipped settings name instead of reading its offline data.
using System;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = args.Where(arg => !arg.StartsWith("--")).Select(int.Parse).DefaultIfEmpty(600).First();
            GameHost host = new GameHost();
            if (args.Contains("--online"))
            {
                host.clientSettingsInstaller.commManagerSettings.offlineMode = false;
            }
            host.Build();
            int run = host.RunFrames(frames);
            Debug.Log("Frames run: " + run);
            return 0;
        }
    }
}
