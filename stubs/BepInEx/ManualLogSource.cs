// Stand-in for BepInEx's log source: each line goes to the console (debug lines excepted) and to
// a list that tests can read.
using System;
using System.Collections.Generic;

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        /// <summary>Every line logged by any source, in order.</summary>
        public static readonly List<string> Lines = new List<string>();

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogInfo(object data) => Log("Info", data, true);
        public void LogWarning(object data) => Log("Warning", data, true);
        public void LogError(object data) => Log("Error", data, true);
        public void LogDebug(object data) => Log("Debug", data, false);

        void Log(string level, object data, bool toConsole)
        {
            string line = "[" + level + ": " + SourceName + "] " + data;
            Lines.Add(line);
            if (toConsole) Console.WriteLine(line);
        }
    }
}
