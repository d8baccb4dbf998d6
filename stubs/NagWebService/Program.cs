// NAG web service stand-in (stubs/NagWebService): not the NAG web service. A small HTTP server on
// 127.0.0.1 that serves what NAG_WEB_SEND and NAG_WEB_RECEIVE call: POST /api/if-0N?P=<public key>.
// IF-05 answers from the data file's WEB_SYSTEM; IF-01, IF-02, IF-06 and IF-08 keep what they receive,
// one file a request named after the interface; IF-03 and IF-04 answer the data file's records,
// filtered by the request. Settings (environment): NAGWEB_PORT (8080), NAGWEB_PUBLIC_KEY
// (nagweb-public-key), NAGWEB_DATA (stubs/NagWebService/data.json, read on each request),
// NAGWEB_RECEIVED (/tmp/nagweb-stubs/received).
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

string publicKey = Setting("NAGWEB_PUBLIC_KEY", "nagweb-public-key");
string dataFile = Path.GetFullPath(Setting("NAGWEB_DATA", "stubs/NagWebService/data.json"));
string received = Path.GetFullPath(Setting("NAGWEB_RECEIVED", "/tmp/nagweb-stubs/received"));
Directory.CreateDirectory(received);

var listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + Setting("NAGWEB_PORT", "8080") + "/");
listener.Start();
Console.WriteLine("NAG web service stand-in listening on " + listener.Prefixes.First());
while (true)
{
    var context = await listener.GetContextAsync();
    int status;
    JsonNode answer;
    try
    {
        (status, answer) = Handle(context.Request);
    }
    catch (Exception e)
    {
        (status, answer) = (500, Reply(500, e.Message, null));
    }
    var body = Encoding.UTF8.GetBytes(answer.ToJsonString());
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json; charset=utf-8";
    await context.Response.OutputStream.WriteAsync(body);
    context.Response.Close();
}

JsonObject Reply(int code, string message, JsonNode result) =>
    new JsonObject { ["code"] = code, ["success"] = code == 200 ? 1 : 0, ["message"] = message, ["result"] = result };

(int, JsonNode) Handle(HttpListenerRequest request)
{
    string api = request.Url.AbsolutePath.TrimEnd('/');
    if (request.HttpMethod != "POST" || !api.StartsWith("/api/if-"))
        return (404, Reply(404, "not found", null));
    if (request.QueryString["P"] != publicKey)
        return (401, Reply(401, "public key refused", null));
    string name = api.Substring("/api/".Length);
    string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
    var data = JsonNode.Parse(File.ReadAllText(dataFile));
    var system = data["WEB_SYSTEM"];

    if (name == "if-05")
        return (200, Reply(200, "OK", new JsonObject { ["WEB_SYSTEM"] = system.DeepClone() }));

    JsonObject posted;
    try
    {
        posted = JsonNode.Parse(text) as JsonObject;
    }
    catch (System.Text.Json.JsonException)
    {
        posted = null;
    }
    if (posted == null || posted.Any(table => table.Value is not JsonArray))
        return (400, Reply(400, "body is not JSON of tables", null));

    switch (name)
    {
        case "if-01":
        case "if-02":
        case "if-06":
        case "if-08":
            File.WriteAllText(Path.Combine(received, name + ".json"), text);
            var counts = new JsonObject();
            foreach (var table in posted) counts[table.Key] = table.Value.AsArray().Count;
            return (200, Reply(200, "OK", counts));
        case "if-03":
        case "if-04":
            var rireki = posted["WEB_RIREKI"]?.AsArray().FirstOrDefault() ?? new JsonObject();
            string sejutsusha = Text(rireki["JushinSejutsusha"]);
            bool ForSejutsusha(JsonNode record) => sejutsusha is "" or "0" || Text(record["sejutsusha_cd"]) == sejutsusha;
            var result = new JsonObject { ["WEB_LICENSE"] = system["SejutsushaLicense"].DeepClone() };
            if (name == "if-03")
            {
                string from = Digits(rireki["JushinYMD_From"]), to = Digits(rireki["JushinYMD_To"]);
                bool InRange(JsonNode record)
                {
                    string day = Digits(record["sejutsu_day"]);
                    return (from == "" || string.CompareOrdinal(day, from) >= 0) && (to == "" || string.CompareOrdinal(day, to) <= 0);
                }
                result["WEB_RECEIVE_INFO"] = new JsonArray(new JsonObject { ["JushinDateTime"] = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") });
                foreach (var table in new[] { "WEB_GET_NIPPO", "WEB_GET_JIHIMEISAI", "WEB_GET_HOKENSHO", "WEB_GET_DOISHO" })
                    result[table] = Select(data, table, r => ForSejutsusha(r) && InRange(r));
            }
            else
            {
                string month = Digits(rireki["JushinYM"]);
                result["WEB_GET_KEIKAHOKOKU"] = Select(data, "WEB_GET_KEIKAHOKOKU", r => ForSejutsusha(r) && Digits(r["houkoku_tsuki"]) == month);
                foreach (var table in new[] { "WEB_GET_HOKENSHO", "WEB_GET_DOISHO" })
                    result[table] = Select(data, table, r => Digits(r["sejutsu_day"]).StartsWith(month));
            }
            return (200, Reply(200, "OK", result));
        default:
            return (404, Reply(404, "not found", null));
    }
}

static string Text(JsonNode node) => node?.ToString() ?? "";

static string Digits(JsonNode node) => new string(Text(node).Where(char.IsDigit).ToArray());

static JsonArray Select(JsonNode data, string table, Func<JsonNode, bool> filter) =>
    new JsonArray((data[table]?.AsArray() ?? new JsonArray()).Where(filter).Select(r => r.DeepClone()).ToArray());
