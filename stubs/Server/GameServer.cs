// Stand-in for the game's server: answers the requests of the online connection (ObsavoConnection) on 127.0.0.1, keeping each player's document in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace StandInServer
{
    /// <summary>
    /// Every answer is JSON with a "status" ("0" when done) and the server's "time". Logins (/guest,
    /// /reg, /auth) hand out a player id, a session key and a cookie; the other requests are signed
    /// with the session key and answer with the player document ("data") or the changes to it
    /// ("patch"). The document holds no heroes and no items: requests that need the game's tables
    /// are refused with FAILED.
    /// </summary>
    public sealed class GameServer : IDisposable
    {
        const string CookieName = "sid";

        // Requests about heroes, items, missions, dungeons, talents, the shop, purchases and ads: the
        // stand-in has none of the tables they need.
        static readonly HashSet<string> Refused = new HashSet<string>
        {
            "/create_hero", "/set_active_hero", "/remove_hero", "/hero_rename", "/set_hero_icon",
            "/promo_code", "/buy_inventory_slots", "/buy_item", "/cheat_shop", "/buy_boosts", "/revive",
            "/purchasegoogle", "/purchaseamazon", "/purchaseappstore", "/sell_item", "/equip_item", "/unequip_item",
            "/equip_potion", "/upgrade_item", "/disassemble_item", "/disassemble_item_extra_suck", "/merge_resources",
            "/inherit_items", "/open_chest", "/start_mission", "/claim_mission_results", "/claim_unityads_reward",
            "/claim_chartboost_reward", "/finish_quest", "/reset_dungeon", "/upgrade_dungeon",
            "/finish_upgrading_dungeon", "/start_branch", "/claim_dungeon_room", "/upgrade_talent",
            "/finish_upgrading_talent", "/cheat_add_experience", "/buy_hero_slot", "/cheat_quest",
        };

        // The settings archive (/gamedb.zip): beside its version table, the tables of
        // Resources/SettingsDB under the current folder that the client knows by entry name
        // (StatsDB's entry names).
        static readonly string[] GameDbTables =
        {
            "Settings.csv", "Achievements.csv", "Stats/HeroStatsRaw.csv", "Maps/MissionsDB.csv",
            "Maps/EnemiesDB.csv", "Maps/Dungeons/DungeonLevels.csv", "Localization/Items.csv",
        };

        // Lists of other players: nobody else plays on the stand-in.
        static readonly HashSet<string> Lists = new HashSet<string> { "/friends", "/find_friends", "/mates" };

        // Requests about other players: they change nothing.
        static readonly HashSet<string> Accepted = new HashSet<string>
        {
            "/check_hero_name", "/add_friend", "/remove_friend", "/remove_many_friends", "/friend_stats",
            "/send_energy", "/send_energy_all",
        };

        class Player
        {
            public string Id;
            public string GuestId;
            public string Email;
            public string Password;
            public string SessionKey;
            public string Cookie;
            public JsonObject Document;

            public JsonObject Data { get { return (JsonObject)Document["player"]; } }
            public int Revision { get { return (int)Document["revision"]; } }
        }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        readonly int gameDbVersion;
        Thread thread;

        /// <summary>A server on 127.0.0.1 at the port; gameDbVersion is the settings version it announces.</summary>
        public GameServer(int port, int gameDbVersion)
        {
            Port = port;
            this.gameDbVersion = gameDbVersion;
            listener.Prefixes.Add(Url + "/");
        }

        public int Port { get; private set; }

        public string Url { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "StandInServer" };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
            if (thread != null) thread.Join();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }
                try { Handle(context); }
                catch (Exception e) { Console.Error.WriteLine("Request " + context.Request.RawUrl + " failed: " + e); }
                finally { context.Response.Close(); }
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            var query = ParseQuery(request.Url.Query);
            Console.WriteLine("GET " + path);

            if (path == "/")
            {
                Text(context.Response, 200, "Stand-in game server.");
                return;
            }
            if (path == "/gamedb.zip")
            {
                GameDb(context.Response);
                return;
            }

            JsonObject answer;
            switch (path)
            {
                case "/guest":
                case "/reg":
                case "/auth":
                    answer = Login(path, query, context.Response);
                    break;
                case "/fb_auth":
                    // The stand-in can't check a Facebook token.
                    answer = Status("FAILED");
                    break;
                default:
                    if (path != "/refresh" && !Refused.Contains(path) && !Accepted.Contains(path) && !Lists.Contains(path) && !Changes.ContainsKey(path))
                    {
                        Text(context.Response, 404, "Not found.");
                        return;
                    }
                    answer = Request(path, query, request.RawUrl, request.Headers["Cookie"]);
                    break;
            }
            answer["time"] = DateTime.Now.ToString("s");
            Json(context.Response, answer, (request.Headers["Accept-Encoding"] ?? string.Empty).Contains("gzip"));
        }

        JsonObject Login(string path, Dictionary<string, string> query, HttpListenerResponse response)
        {
            Player player = null;
            string guestId;
            query.TryGetValue("guest_id", out guestId);
            if (path == "/guest")
            {
                if (!string.IsNullOrEmpty(guestId)) player = Find(p => p.GuestId == guestId);
                if (player == null) player = NewPlayer();
                if (player.GuestId == null) player.GuestId = Guid.NewGuid().ToString("N");
            }
            else
            {
                string email = query.GetValueOrDefault("email"), password = query.GetValueOrDefault("password");
                var owner = Find(p => p.Email == email);
                if (path == "/reg")
                {
                    if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) return Status("FAILED");
                    if (owner != null) return Status("USER_EXISTS");
                    // A guest who registers keeps the player.
                    if (!string.IsNullOrEmpty(guestId)) player = Find(p => p.GuestId == guestId && p.Email == null);
                    if (player == null) player = NewPlayer();
                    player.Email = email;
                    player.Password = password;
                    player.GuestId = null;
                }
                else
                {
                    if (owner == null || owner.Password != password) return Status("FAILED");
                    player = owner;
                }
            }

            player.SessionKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            player.Cookie = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
            response.Headers.Add("Set-Cookie", CookieName + "=" + player.Cookie + "; Path=/");

            var answer = Status("0");
            if (player.GuestId != null) answer["guest_id"] = player.GuestId;
            answer["player_id"] = player.Id;
            answer["session_key"] = player.SessionKey;
            answer["gamedb_ver"] = gameDbVersion;
            return answer;
        }

        /// <summary>
        /// A signed request: "/path?player_id=..&key=..[&revision=..]&...&secret=" followed by the
        /// HMAC-MD5 of that text with the session key, sent with the login's cookie.
        /// </summary>
        JsonObject Request(string path, Dictionary<string, string> query, string rawUrl, string cookie)
        {
            Player player;
            if (!players.TryGetValue(query.GetValueOrDefault("player_id") ?? string.Empty, out player) || player.SessionKey == null
                || cookie == null || !cookie.Contains(CookieName + "=" + player.Cookie))
            {
                return Status("NO_SESSION");
            }
            int secret = rawUrl.IndexOf("&secret=", StringComparison.Ordinal);
            if (secret < 0 || !Signature(rawUrl.Substring(0, secret + 8), player.SessionKey).Equals(rawUrl.Substring(secret + 8), StringComparison.OrdinalIgnoreCase))
            {
                return Status("BAD");
            }

            if (path == "/refresh") return Status("0", "data", player.Document.DeepClone());

            string revision;
            if (query.TryGetValue("revision", out revision) && revision != player.Revision.ToString())
            {
                return Status("PLAYER_NOT_SYNC", "data", player.Document.DeepClone());
            }
            if (Refused.Contains(path)) return Status("FAILED");

            var answer = Status("0");
            if (Lists.Contains(path)) answer["friends"] = new JsonArray();

            Func<Player, Dictionary<string, string>, JsonArray> change;
            if (Changes.TryGetValue(path, out change))
            {
                var patch = change(player, query);
                if (patch == null) return Status("FAILED");
                player.Document["revision"] = player.Revision + 1;
                patch.Add(Operation("replace", "/revision", player.Revision));
                answer["patch"] = patch;
            }
            return answer;
        }

        /// <summary>The requests that change the player's document; each gives its patch, or null when it can't be done.</summary>
        static readonly Dictionary<string, Func<Player, Dictionary<string, string>, JsonArray>> Changes = new Dictionary<string, Func<Player, Dictionary<string, string>, JsonArray>>
        {
            { "/player_rename", (p, q) => string.IsNullOrEmpty(q.GetValueOrDefault("name")) ? null : Set(p, new JsonArray(), "name", q["name"]) },
            { "/cheat_add_gold", (p, q) => Set(p, new JsonArray(), "gold", (int)p.Data["gold"] + Int(q, "amount")) },
            { "/cheat_add_crystals", (p, q) => Set(p, new JsonArray(), "cristalls", (int)p.Data["cristalls"] + Int(q, "amount")) },
            { "/claim_daily_reward", (p, q) => Set(p, Set(p, new JsonArray(), "daily_rewards_progression", (int)p.Data["daily_rewards_progression"] + 1),
                                                   "daily_reward_time", DateTime.Now.ToString("s")) },
            { "/cheat_reset_daily_reward_time", (p, q) => Set(p, new JsonArray(), "daily_reward_time", DateTime.Now.AddDays(-1).ToString("s")) },
            { "/set_tutorial_passed", (p, q) =>
                {
                    string tutorial = q.GetValueOrDefault("tutorial_type");
                    if (string.IsNullOrEmpty(tutorial)) return null;
                    ((JsonArray)p.Data["tutorials"]).Add(tutorial);
                    return new JsonArray(Operation("add", "/player/tutorials/-", tutorial));
                }
            },
            { "/consume_mail", (p, q) =>
                {
                    var mail = p.Data["mail"][q.GetValueOrDefault("mail_id") ?? string.Empty];
                    if (mail == null) return null;
                    mail["consumed"] = true;
                    return new JsonArray(Operation("replace", "/player/mail/" + q["mail_id"] + "/consumed", true));
                }
            },
            { "/delete_mail", (p, q) =>
                {
                    if (!((JsonObject)p.Data["mail"]).Remove(q.GetValueOrDefault("mail_id") ?? string.Empty)) return null;
                    return new JsonArray(Operation("remove", "/player/mail/" + q["mail_id"], null));
                }
            },
        };

        Player NewPlayer()
        {
            var player = new Player { Id = (players.Count + 1).ToString() };
            player.Document = new JsonObject
            {
                ["revision"] = 1,
                ["player"] = new JsonObject
                {
                    ["name"] = "Player#" + player.Id,
                    ["gold"] = 0,
                    ["cristalls"] = 0,
                    ["heroes_slots"] = 5,
                    ["daily_rewards_progression"] = 0,
                    ["daily_reward_time"] = DateTime.Now.AddDays(-1).ToString("s"),
                    ["ads_disabled"] = 0,
                    ["mail"] = new JsonObject(),
                    ["achievements"] = new JsonObject(),
                    ["heroes"] = new JsonObject(),
                    ["activeHero"] = -1,
                    ["inventory"] = new JsonObject { ["SlotsCount"] = 8, ["LastItemGuid"] = 0, ["Items"] = new JsonArray() },
                    ["tutorials"] = new JsonArray(),
                    ["discounts"] = new JsonObject(),
                },
            };
            players.Add(player.Id, player);
            return player;
        }

        Player Find(Predicate<Player> match)
        {
            foreach (var player in players.Values)
                if (match(player)) return player;
            return null;
        }

        /// <summary>Sets a member of the player and adds the operation to the patch.</summary>
        static JsonArray Set(Player player, JsonArray patch, string key, JsonNode value)
        {
            player.Data[key] = value;
            patch.Add(Operation("replace", "/player/" + key, value.DeepClone()));
            return patch;
        }

        static JsonObject Operation(string op, string path, JsonNode value)
        {
            var operation = new JsonObject { ["op"] = op, ["path"] = path };
            if (op != "remove") operation["value"] = value;
            return operation;
        }

        static int Int(Dictionary<string, string> query, string key)
        {
            int value;
            int.TryParse(query.GetValueOrDefault(key), out value);
            return value;
        }

        static JsonObject Status(string status, string key = null, JsonNode value = null)
        {
            var answer = new JsonObject { ["status"] = status };
            if (key != null) answer[key] = value;
            return answer;
        }

        static string Signature(string signed, string sessionKey)
        {
            using (var hmac = new HMACMD5(Encoding.UTF8.GetBytes(sessionKey)))
                return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed))).ToLowerInvariant();
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                values[WebUtility.UrlDecode(key)] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return values;
        }

        static void Json(HttpListenerResponse response, JsonObject answer, bool gzip)
        {
            byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
            if (gzip)
            {
                var packed = new MemoryStream();
                using (var zip = new GZipStream(packed, CompressionLevel.Fastest)) zip.Write(body, 0, body.Length);
                body = packed.ToArray();
                response.AddHeader("Content-Encoding", "gzip");
            }
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>The settings archive; its version table holds the version this server announces.</summary>
        void GameDb(HttpListenerResponse response)
        {
            var packed = new MemoryStream();
            using (var archive = new ZipArchive(packed, ZipArchiveMode.Create, true))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("Version.csv").Open()))
                    writer.Write(gameDbVersion + "\n");
                foreach (string entry in GameDbTables)
                {
                    string table = Path.Combine("Resources", "SettingsDB", entry);
                    if (File.Exists(table)) archive.CreateEntryFromFile(table, entry);
                }
            }
            byte[] body = packed.ToArray();
            response.ContentType = "application/zip";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        static void Text(HttpListenerResponse response, int statusCode, string text)
        {
            byte[] body = Encoding.UTF8.GetBytes(text + "\n");
            response.StatusCode = statusCode;
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
