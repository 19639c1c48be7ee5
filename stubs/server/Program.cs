// Stands in for the game's server (plain, on 127.0.0.1): answers the status request from its settings,
// answers any other GET (the network check), and relays the socket traffic between the two players of a room.
// Run: dotnet run --project stubs/server -- --port 3998 [--STATUS_VERSION 1.0.2] [--STATUS_MAINTENANCE 0]
// [--STATUS_MATCHINGTIMEOUT 25]; the same settings may come from environment variables of those names.
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var config = builder.Configuration;
var app = builder.Build();
app.UseWebSockets();

app.MapGet("/api/status.json", () => Results.Json(new
{
    version = config["STATUS_VERSION"] ?? "1.0.2",
    maintenance = config["STATUS_MAINTENANCE"] ?? "0",
    matchingtimeout = config["STATUS_MATCHINGTIMEOUT"] ?? "25",
}));

app.Map("/socket", async (HttpContext context) =>
{
    if (!context.WebSockets.IsWebSocketRequest)
    {
        context.Response.StatusCode = 400;
        return;
    }
    using var socket = await context.WebSockets.AcceptWebSocketAsync();
    await Relay.Run(socket);
});

// Asset bundles: GET /bundles/<name>[.ext] answers the folder bundles/<name> beside the program as a
// bundle file (a zip archive of its files, one asset each); 404 for a bundle it doesn't hold.
app.MapGet("/bundles/{file}", (string file) =>
{
    var dir = Path.Combine(AppContext.BaseDirectory, "bundles", Path.GetFileNameWithoutExtension(file));
    if (file.StartsWith('.') || !Directory.Exists(dir))
        return Results.NotFound();
    var zip = new MemoryStream();
    System.IO.Compression.ZipFile.CreateFromDirectory(dir, zip);
    return Results.File(zip.ToArray(), "application/octet-stream");
});

app.MapGet("/{**path}", () => Results.Ok());

app.Run("http://127.0.0.1:" + (config["port"] ?? "3998"));

// One connected player. Rooms hold two, first come first paired; a socket left alone stays unpaired.
class Relay
{
    static readonly object Lock = new object();
    static Relay waiting;
    static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly WebSocket socket;
    readonly SemaphoreSlim sending = new SemaphoreSlim(1);
    Relay peer;

    Relay(WebSocket socket)
    {
        this.socket = socket;
    }

    public static async Task Run(WebSocket socket)
    {
        var self = new Relay(socket);
        Relay first;
        lock (Lock)
        {
            first = waiting;
            if (first == null)
            {
                waiting = self;
            }
            else
            {
                waiting = null;
                first.peer = self;
                self.peer = first;
            }
        }
        // Each "room" names the other player's id: the first comer is "1", the second "2".
        if (first != null)
        {
            await self.Send("room", "1");
            await first.Send("room", "2");
        }

        var buffer = new byte[4096];
        var text = new MemoryStream();
        try
        {
            while (true)
            {
                var result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close)
                    break;
                text.Write(buffer, 0, result.Count);
                if (!result.EndOfMessage)
                    continue;
                var frame = JsonSerializer.Deserialize<Frame>(Encoding.UTF8.GetString(text.GetBuffer(), 0, (int)text.Length));
                text.SetLength(0);
                Relay to;
                lock (Lock) to = self.peer;
                if (to != null && frame?.name == "message")
                    await to.Send("message", frame.args);
            }
        }
        catch (WebSocketException) { }

        Relay survivor;
        lock (Lock)
        {
            if (waiting == self)
                waiting = null;
            survivor = self.peer;
            if (survivor != null)
                survivor.peer = null;
            self.peer = null;
        }
        if (survivor != null)
            await survivor.Send("disconnect");
        if (socket.State == WebSocketState.CloseReceived)
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
    }

    async Task Send(string name, params string[] args)
    {
        var data = JsonSerializer.SerializeToUtf8Bytes(new Frame { name = name, args = args }, Options);
        await sending.WaitAsync();
        try
        {
            await socket.SendAsync(data, WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (WebSocketException) { }
        catch (ObjectDisposedException) { }
        finally
        {
            sending.Release();
        }
    }

    class Frame
    {
        public string name { get; set; }
        public string[] args { get; set; }
    }
}
