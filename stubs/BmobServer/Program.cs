// Stand-in for the game's Bmob backend (a game server): a small local HTTP server answering the two REST queries the game makes, from data.json beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace BmobServer
{
    public static class Server
    {
        private sealed class BmobException : Exception
        {
            public readonly int Status, Code;
            public BmobException(int status, int code, string message) : base(message) { Status = status; Code = code; }
        }

        // select <cols|*> from <table> [where <col> = <'string'|number|?>]
        private static readonly Regex Bql = new Regex(
            @"^\s*select\s+(?<cols>\*|\w+(?:\s*,\s*\w+)*)\s+from\s+(?<table>\w+)(?:\s+where\s+(?<col>\w+)\s*=\s*(?<lit>'[^']*'|-?\d+(?:\.\d+)?|\?))?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly Comparer<JsonNode> Order = Comparer<JsonNode>.Create(Compare);

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/";
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json");
            Start(prefix, dataFile);
            Console.WriteLine("Bmob stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(string prefix, string dataFile)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch (Exception) { break; } // listener stopped or closed
                    ThreadPool.QueueUserWorkItem(_ => Handle(ctx, dataFile));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Handle(HttpListenerContext ctx, string dataFile)
        {
            int status = 200;
            JsonObject body;
            try
            {
                body = new JsonObject { ["results"] = new JsonArray(Answer(ctx.Request, dataFile).ToArray<JsonNode>()) };
            }
            catch (BmobException e) { status = e.Status; body = new JsonObject { ["code"] = e.Code, ["error"] = e.Message }; }
            catch (Exception e) { status = 500; body = new JsonObject { ["code"] = -1, ["error"] = e.Message }; }
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToJsonString(Json));
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { } // client went away
        }

        private static List<JsonObject> Answer(HttpListenerRequest req, string dataFile)
        {
            // Only GET is answered; Bmob's REST API also takes POST, PUT and DELETE to create,
            // update and delete rows, and this stub never checks the application id and REST key
            // headers that Bmob requires.
            if (req.HttpMethod != "GET") throw new BmobException(404, 101, "unsupported method " + req.HttpMethod);
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath).TrimEnd('/');
            var q = req.QueryString;
            if (path.StartsWith("/1/classes/") && path.Count(c => c == '/') == 3)
                return Classes(Table(dataFile, path.Substring("/1/classes/".Length)), q["where"], q["order"], q["limit"]);
            if (path == "/1/cloudQuery")
                return CloudQuery(dataFile, q["bql"], q["values"]);
            throw new BmobException(404, 101, "unknown path " + path);
        }

        // Reads the data file on every request, so edits show without a restart; rows come back detached (safe to reuse).
        private static List<JsonObject> Table(string dataFile, string name)
        {
            if (JsonNode.Parse(File.ReadAllText(dataFile)) is JsonObject data && data[name] is JsonArray rows)
                return rows.OfType<JsonObject>().Select(r => r.DeepClone().AsObject()).ToList();
            throw new BmobException(404, 101, "object not found for " + name);
        }

        private static List<JsonObject> Classes(List<JsonObject> rows, string where, string order, string limit)
        {
            if (!string.IsNullOrEmpty(where))
            {
                JsonObject cond = Parse(where) as JsonObject ?? throw Bad("where must be a JSON object");
                rows = rows.Where(r => cond.All(c => Matches(r[c.Key], c.Value))).ToList();
            }
            if (!string.IsNullOrEmpty(order))
            {
                IOrderedEnumerable<JsonObject> sorted = null;
                foreach (string raw in order.Split(',').Select(k => k.Trim()))
                {
                    bool desc = raw.StartsWith("-");
                    string key = desc ? raw.Substring(1) : raw;
                    if (key.Length == 0) throw Bad("empty order key");
                    Func<JsonObject, JsonNode> by = r => r[key];
                    sorted = sorted == null
                        ? (desc ? rows.OrderByDescending(by, Order) : rows.OrderBy(by, Order))
                        : (desc ? sorted.ThenByDescending(by, Order) : sorted.ThenBy(by, Order));
                }
                rows = sorted.ToList();
            }
            int n = 100;
            if (!string.IsNullOrEmpty(limit) && (!int.TryParse(limit, out n) || n < 0)) throw Bad("limit must be a non-negative integer");
            return rows.Take(n).ToList();
        }

        private static List<JsonObject> CloudQuery(string dataFile, string bql, string values)
        {
            Match m = Bql.Match(bql ?? "");
            // Only a single select with at most one equality test is accepted; Bmob's BQL also
            // takes compound conditions, order by and limit, which this stub rejects with a 400.
            if (!m.Success) throw Bad("unsupported bql: " + bql);
            JsonArray args = string.IsNullOrEmpty(values) ? new JsonArray() : Parse(values) as JsonArray ?? throw Bad("values must be a JSON array");
            List<JsonObject> rows = Table(dataFile, m.Groups["table"].Value);
            if (m.Groups["col"].Success)
            {
                string col = m.Groups["col"].Value, lit = m.Groups["lit"].Value;
                JsonNode want = lit == "?" ? (args.Count > 0 ? args[0] : throw Bad("no value bound to ?"))
                    : lit.StartsWith("'") ? JsonValue.Create(lit.Substring(1, lit.Length - 2)) : JsonNode.Parse(lit);
                rows = rows.Where(r => Matches(r[col], want)).ToList();
            }
            string cols = m.Groups["cols"].Value;
            if (cols == "*") return rows;
            string[] keep = cols.Split(',').Select(c => c.Trim()).ToArray();
            return rows.Select(r => new JsonObject(keep.Where(r.ContainsKey)
                .Select(c => new KeyValuePair<string, JsonNode>(c, r[c]?.DeepClone())))).ToList();
        }

        // A condition is a plain value (equality) or an object of $gt/$gte/$lt/$lte; a missing (or null) column never matches.
        private static bool Matches(JsonNode value, JsonNode cond)
        {
            if (value == null) return false;
            // Only $gt, $gte, $lt and $lte are known here; Bmob's where also takes operators such
            // as $ne, $in and $exists, which this stub rejects with a 400 through the throw below.
            if (cond is JsonObject ops && ops.Count > 0 && ops.All(o => o.Key.StartsWith("$")))
            {
                return ops.All(o =>
                {
                    int r = Rank(value);
                    bool ok = (r == 1 || r == 2) && r == Rank(o.Value); // only number-number or string-string
                    int c = ok ? Compare(value, o.Value) : 0;
                    return o.Key switch
                    {
                        "$gt" => ok && c > 0,
                        "$gte" => ok && c >= 0,
                        "$lt" => ok && c < 0,
                        "$lte" => ok && c <= 0,
                        _ => throw Bad("unsupported operator " + o.Key),
                    };
                });
            }
            return Rank(value) == Rank(cond) && Compare(value, cond) == 0;
        }

        // Missing/null < numbers (numerically) < strings (ordinally) < anything else (by its JSON text).
        private static int Rank(JsonNode n) =>
            n?.GetValueKind() switch { null or JsonValueKind.Null => 0, JsonValueKind.Number => 1, JsonValueKind.String => 2, _ => 3 };

        private static int Compare(JsonNode a, JsonNode b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb) return ra.CompareTo(rb);
            return ra switch
            {
                0 => 0,
                1 => a.GetValue<double>().CompareTo(b.GetValue<double>()),
                2 => string.CompareOrdinal(a.GetValue<string>(), b.GetValue<string>()),
                _ => string.CompareOrdinal(a.ToJsonString(), b.ToJsonString()),
            };
        }

        private static JsonNode Parse(string text)
        {
            try { return JsonNode.Parse(text); }
            catch (JsonException e) { throw Bad("malformed JSON: " + e.Message); }
        }

        private static BmobException Bad(string message) => new BmobException(400, 102, message);
    }
}
