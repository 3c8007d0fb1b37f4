using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace BackEnd.Tests.Wcf
{
    // The WCF server host (IxmeVio.Net.Wcf/Host) started as a program on DISPLAY with a
    // pre-filled wcf4qreport.ini whose database dialog is answered with 确定 (xdotool); it serves
    // the SQL Server stand-in (SQL_PORT) and is stopped by its process id.
    public class WcfServer : IDisposable
    {
        public static string Url { get { return "http://localhost:" + Settings.Get("WCF_PORT", "8088") + "/IxmeVio.svc/IxmeVioWCF"; } }
        public readonly string Catalog = "school";
        public readonly string Ini;
        public readonly string IniBefore;
        private readonly Process __server;

        public WcfServer()
        {
            string dir = Path.Combine(Settings.Root, "IxmeVio.Net.Wcf", "Host", "bin", "Debug");
            Ini = Path.Combine(dir, "wcf4qreport.ini");
            IniBefore = "[set]\nconn=DotNetDBType=Sql;Data Source=127.0.0.1," + Settings.SqlPort
                + ";Initial Catalog=" + Catalog + ";User ID=sa;Password=sa\n";
            File.WriteAllText(Ini, IniBefore);
            __server = Process.Start(new ProcessStartInfo("mono", "IxmeVio.Net.Wcf.Host.exe") { WorkingDirectory = dir, UseShellExecute = false });
            // The database dialog opens on its first field: five Tabs reach 确定.
            try { Xdo.Keys("数据库参数设置", "Tab Tab Tab Tab Tab space"); }
            catch (TimeoutException) { Dispose(); throw; }
            for (int i = 0; ; i++)
            {
                try { new System.Net.WebClient().DownloadString(Url); break; }
                catch (System.Net.WebException e) when (e.Response == null && i < 60) { Thread.Sleep(500); }
                catch (System.Net.WebException) { break; }
            }
        }

        public void Dispose()
        {
            __server.Kill();
            __server.WaitForExit();
        }
    }

    // xdotool on DISPLAY (tests/run.sh starts Xvfb).
    public static class Xdo
    {
        public static string Run(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        // Focuses the visible window titled title (waiting up to 30 seconds for it) and types keys.
        // xdotool's --name matches no Chinese title here, so names are compared one by one.
        public static void Keys(string title, string keys)
        {
            for (int i = 0; i < 60; i++, Thread.Sleep(500))
                foreach (string w in Run("search --onlyvisible --name .").Split('\n'))
                    if (w.Length > 0 && Run("getwindowname " + w) == title)
                    {
                        Run("windowfocus --sync " + w + " key " + keys);
                        return;
                    }
            throw new TimeoutException("no window " + title);
        }
    }
}
