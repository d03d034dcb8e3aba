// Stand-in for the game's server: its start, on 127.0.0.1 at the port of its setting, until Ctrl+C.
using System;
using System.IO;
using System.Threading;

namespace StandInServer
{
    /// <summary>
    /// Usage: Server [--port N] [--gamedb-ver N] (or SERVER_PORT, SERVER_GAMEDB_VER). The port is
    /// 8085 unless set. The settings version it announces is the client's own, read from the first
    /// cell of Resources/SettingsDB/Version.csv under the current folder, so that the client needs
    /// no download; 0 when that table is missing.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = Setting(args, "--port", "SERVER_PORT", 8085);
            int gameDbVersion = Setting(args, "--gamedb-ver", "SERVER_GAMEDB_VER", ClientGameDbVersion());

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new GameServer(port, gameDbVersion))
            {
                server.Start();
                Console.WriteLine("Stand-in game server on " + server.Url + " (settings version " + gameDbVersion + "); Ctrl+C stops it.");
                stop.Wait();
            }
            return 0;
        }

        static int Setting(string[] args, string option, string variable, int fallback)
        {
            int at = Array.IndexOf(args, option);
            string value = at >= 0 && at + 1 < args.Length ? args[at + 1] : Environment.GetEnvironmentVariable(variable);
            int result;
            return int.TryParse(value, out result) ? result : fallback;
        }

        static int ClientGameDbVersion()
        {
            string table = Path.Combine("Resources", "SettingsDB", "Version.csv");
            if (!File.Exists(table)) return 0;
            string first = File.ReadAllText(table).Split('\n')[0].Split(';')[0].Trim().Trim('"');
            int version;
            return int.TryParse(first, out version) ? version : 0;
        }
    }
}
