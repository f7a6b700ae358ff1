// Test helper: a second person at the table, speaking the game's messages straight over a WebSocket.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public class RawPlayer : IDisposable
{
    readonly ClientWebSocket socket = new ClientWebSocket();
    /// <summary>
    /// The background task fills this queue while the test thread reads it.
    /// </summary>
    public readonly ConcurrentQueue<JsonObject> Received = new ConcurrentQueue<JsonObject>();

    public RawPlayer(string url)
    {
        socket.ConnectAsync(new Uri(url), CancellationToken.None).Wait();
        Task.Run(async () =>
        {
            // Each receive is parsed alone as one JSON object.
            var buffer = new byte[65536];
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult r = await socket.ReceiveAsync(buffer, CancellationToken.None);
                // The loop ends on a Close frame, or when the socket leaves the Open state.
                if (r.MessageType == WebSocketMessageType.Close) break;
                Received.Enqueue(JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, r.Count)).AsObject());
            }
        });
        Send("{\"event\":\"addGuestUser\"}");
        // WaitFor steps the game while it waits, until the guest's profile message arrives.
        Game.WaitFor(() => Has("profile"));
    }

    public void Send(string json) => socket.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
    public bool Has(string name) => Received.Any(m => (string)m["event"] == name);
    /// <summary>
    /// Last throws if no message with that event has arrived.
    /// </summary>
    public JsonObject Last(string name) => Received.Last(m => (string)m["event"] == name);
    public void Dispose() => socket.Dispose();
}
