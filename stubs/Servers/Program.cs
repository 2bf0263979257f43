// Stand-in for the two servers that ConsentInitializer calls and that can't be had here, on
// 127.0.0.1 only: the location lookup (IPAPI_URI), answering "<country code>,<caller's address>"
// from a table of address prefixes and country codes, and the consent analytics collector
// (ANALYTICS_URI), counting /open and /consent?answer=YES|NO per project.
// Usage: Servers [lookup port, 3080] [analytics port, 3092] [table file, countries.csv]
using System.Net;
using System.Text;

var lookupPort = args.Length > 0 ? args[0] : "3080";
var analyticsPort = args.Length > 1 ? args[1] : "3092";
var table = File.ReadAllLines(args.Length > 2 ? args[2] : Path.Combine(AppContext.BaseDirectory, "countries.csv"))
    .Select(line => line.Split(',')).Where(row => row.Length == 2).ToList();
var counts = new Dictionary<(string Project, string Key), int>();

await Task.WhenAll(Serve(lookupPort, Lookup), Serve(analyticsPort, Collect));

(int, string) Lookup(HttpListenerRequest request)
{
    var address = request.RemoteEndPoint.Address.ToString();
    var row = table.Where(r => address.StartsWith(r[0].Trim())).OrderByDescending(r => r[0].Trim().Length).FirstOrDefault();
    return row == null ? (404, "no country for " + address) : (200, row[1].Trim() + "," + address);
}

(int, string) Collect(HttpListenerRequest request)
{
    var project = request.QueryString["project"];
    var answer = request.QueryString["answer"];
    var key = request.Url.AbsolutePath switch
    {
        "/open" => "open",
        "/consent" when answer == "YES" || answer == "NO" => answer,
        _ => null
    };
    if (project == null || key == null) return (404, "unknown");
    lock (counts)
    {
        counts[(project, key)] = counts.GetValueOrDefault((project, key)) + 1;
        Console.WriteLine($"{project}: open {counts.GetValueOrDefault((project, "open"))}, YES {counts.GetValueOrDefault((project, "YES"))}, NO {counts.GetValueOrDefault((project, "NO"))}");
    }
    return (200, "ok");
}

async Task Serve(string port, Func<HttpListenerRequest, (int, string)> answer)
{
    var listener = new HttpListener();
    listener.Prefixes.Add($"http://127.0.0.1:{port}/");
    listener.Start();
    Console.WriteLine($"Listening on http://127.0.0.1:{port}/");
    while (true)
    {
        var context = await listener.GetContextAsync();
        var (status, body) = answer(context.Request);
        context.Response.StatusCode = status;
        context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
        context.Response.Close();
    }
}
