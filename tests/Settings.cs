/*
 * Gives the tests their ports and root folder, reading each port from an environment variable and
 * falling back to a fixed default.
 */
using System;

namespace BackEnd.Tests
{
    // Ports and paths of what tests/run.sh starts; the same variables with the same defaults.
    public static class Settings
    {
        public static string Get(string name, string def)
        {
            string v = Environment.GetEnvironmentVariable(name);
            // An unset variable and an empty one both give the default.
            return string.IsNullOrEmpty(v) ? def : v;
        }

        public static string PortalUrl { get { return "http://127.0.0.1:" + Get("PORTAL_PORT", "8081") + "/"; } }
        public static string QInputUrl { get { return "http://127.0.0.1:" + Get("QINPUT_PORT", "8082") + "/"; } }
        public static string SqlPort { get { return Get("SQL_PORT", "14330"); } }
        /// <summary>
        /// Goes three levels up from the test binaries' folder.
        /// </summary>
        public static string Root { get { return System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..")); } }
    }
}
