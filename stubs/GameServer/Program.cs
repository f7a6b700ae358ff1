// Stand-in for the game's server, a program: it listens on 127.0.0.1 only, keeps accounts in a JSON file
// (--accounts, by default ~/.cardgame-accounts.json) and rooms in memory, and plays the server's part
// plainly: guest and Facebook accounts with coins, a daily bonus, rewards, coin packs, receipts (it can ask
// no store, so it takes only a receipt whose transaction a test marked paid), Facebook friends, rooms of
// four that bots fill, dealing, bids and plays with a time limit (it plays for a seat whose time runs
// out), tricks, five scored rounds and the winners' coins.
// Messages are JSON text over a WebSocket, each with an "event" name (see MultiPlayerManager).
//   dotnet run --project stubs/GameServer -- --port 7777 [--accounts FILE] [--turn-seconds 20] [--wait-seconds 3] [--bot-seconds 1] [--pause-seconds 1.5]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public class Options
{
    public int Port = 7777;
    public double TurnSeconds = 20, WaitSeconds = 3, BotSeconds = 1, PauseSeconds = 1.5;
    public string AccountsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cardgame-accounts.json");

    public static Options Parse(string[] args)
    {
        var o = new Options();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--accounts")
            {
                o.AccountsFile = args[i + 1];
                continue;
            }
            double v = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
            switch (args[i])
            {
                case "--port": o.Port = (int)v; break;
                case "--turn-seconds": o.TurnSeconds = v; break;
                case "--wait-seconds": o.WaitSeconds = v; break;
                case "--bot-seconds": o.BotSeconds = v; break;
                case "--pause-seconds": o.PauseSeconds = v; break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        return o;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        WebApplication app = Start(Options.Parse(args));
        Console.WriteLine("Game server stand-in listening on " + app.Urls.First().Replace("http", "ws") + "/");
        app.WaitForShutdown();
    }

    /// <summary>Starts listening; port 0 takes a free port, which app.Urls then tells.</summary>
    public static WebApplication Start(Options options)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:" + options.Port);
        WebApplication app = builder.Build();
        app.UseWebSockets();
        var server = new GameServer(options);
        app.Run(async context =>
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                return;
            }
            using WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
            await server.Serve(socket);
        });
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }
}

public record Card(string Key, string Type, int Value);

public class Account
{
    public string Id, Name, LoginType, Token, FbId;
    public int Coins = 5000, Games, Wins, ValidatedCoins;
    public DateTime BonusDay;
    [JsonIgnore] public int Level => 1 + Wins / 3;
}

public class Client
{
    readonly Channel<string> outbox = Channel.CreateUnbounded<string>();
    public Account Account;
    public Room Room;
    public int Seat;

    public Client(WebSocket socket)
    {
        Task.Run(async () =>
        {
            await foreach (string text in outbox.Reader.ReadAllAsync())
                try { await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }
                catch (Exception) { return; }
        });
    }

    public void Send(JsonObject message) => outbox.Writer.TryWrite(message.ToJsonString());
    public void Close() => outbox.Writer.TryComplete();
}

public class Seat
{
    public Account Account;
    public Client Client;
    public string Name;
    public List<Card> Hand = new List<Card>();
    public int Bid, Won;
    public List<float> Points = new List<float>();
    public bool Bot => Account == null;
}

public class Room
{
    public const int Stake = 500;
    public readonly List<Seat> Seats = new List<Seat>();
    public bool Running;
    public DateTime StartAt, Deadline, BotAt, NextAt;
    public Action Next;
    public int Round, Dealer = 3, Turn;
    public bool IsBid;
    public readonly List<(int seat, Card card)> Table = new List<(int, Card)>();
    public IEnumerable<Seat> Humans => Seats.Where(s => s.Client != null);
    public float Total(int seat) => (float)Math.Round(Seats[seat].Points.Sum(), 1);
}

public class GameServer
{
    static readonly string[] Ranks = { "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
    static readonly (string name, string value, string display, bool best)[] Packs =
    {
        ("coins_pack_1", "1000", "1,000 coins", false), ("coins_pack_2", "6000", "6,000 coins", true), ("coins_pack_3", "15000", "15,000 coins", false),
    };
    const int DailyBonus = 500, VideoReward = 100;

    readonly Options options;
    readonly object gate = new object();
    static readonly JsonSerializerOptions AccountsJson = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
    readonly List<Account> accounts;
    string savedAccounts;
    readonly List<Client> clients = new List<Client>();
    readonly List<Room> rooms = new List<Room>();
    static readonly HashSet<string> paidTransactions = new HashSet<string>();
    readonly Random random = new Random();

    public GameServer(Options options)
    {
        this.options = options;
        accounts = File.Exists(options.AccountsFile) ? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(options.AccountsFile), AccountsJson) : new List<Account>();
        savedAccounts = JsonSerializer.Serialize(accounts, AccountsJson);
        Task.Run(async () =>
        {
            while (true)
            {
                await Task.Delay(10);
                lock (gate) Tick(DateTime.Now);
            }
        });
    }

    public async Task Serve(WebSocket socket)
    {
        var client = new Client(socket);
        lock (gate)
        {
            clients.Add(client);
            client.Send(Event("inAppData", "packs", new JsonArray(Packs.Select(p => (JsonNode)new JsonObject
            {
                ["product_name"] = p.name, ["price"] = "", ["value"] = p.value, ["display"] = p.display, ["best_offer"] = p.best,
            }).ToArray())));
        }
        var buffer = new byte[16384];
        var text = new List<byte>();
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                if (result.MessageType == WebSocketMessageType.Close) break;
                text.AddRange(buffer.Take(result.Count));
                if (!result.EndOfMessage) continue;
                JsonObject message = JsonNode.Parse(Encoding.UTF8.GetString(text.ToArray())).AsObject();
                text.Clear();
                lock (gate)
                {
                    Handle(client, message);
                    SaveAccounts();
                }
            }
        }
        catch (WebSocketException) { }
        lock (gate)
        {
            clients.Remove(client);
            Disconnected(client);
        }
        client.Close();
    }

    static JsonObject Event(string name, params object[] pairs)
    {
        var m = new JsonObject { ["event"] = name };
        for (int i = 0; i < pairs.Length; i += 2) m[(string)pairs[i]] = pairs[i + 1] is JsonNode n ? n : JsonValue.Create(pairs[i + 1]);
        return m;
    }

    void Handle(Client client, JsonObject m)
    {
        string name = (string)m["event"];
        switch (name)
        {
            case "addGuestUser":
                var guest = new Account { Id = Guid.NewGuid().ToString("N"), LoginType = "Guest", Token = Guid.NewGuid().ToString("N") };
                guest.Name = "Guest " + guest.Id.Substring(0, 4);
                accounts.Add(guest);
                SignIn(client, guest);
                break;
            case "getUserDetail":
                SignIn(client, accounts.FirstOrDefault(a => a.Token == (string)m["token"]));
                break;
            case "addFacebookUser":
                string fbId = (string)m["fb_id"];
                Account fb = accounts.FirstOrDefault(a => a.FbId == fbId);
                if (fb == null) accounts.Add(fb = new Account { Id = Guid.NewGuid().ToString("N"), LoginType = "Facebook", FbId = fbId });
                fb.Name = (string)m["name"];
                SignIn(client, fb);
                break;
            case "userProfile":
                SignIn(client, accounts.FirstOrDefault(a => a.Id == (string)m["user_id"]));
                break;
            case "dailyBonus":
                if (client.Account != null && client.Account.BonusDay != DateTime.Today)
                {
                    client.Account.BonusDay = DateTime.Today;
                    client.Account.Coins += DailyBonus;
                }
                SendCoins(client);
                break;
            case "watchVideo":
                if (client.Account != null) client.Account.Coins += VideoReward;
                SendCoins(client);
                break;
            case "validateReceipt": ValidateReceipt(client, (string)m["receipt"]); break;
            case "addCoins":
                if (client.Account == null) break;
                int add = Math.Min((int)m["coins"], client.Account.ValidatedCoins);
                client.Account.ValidatedCoins -= add;
                client.Account.Coins += add;
                SendCoins(client);
                break;
            case "fbFriends": Friends(client, (string)m["friends"]); break;
            case "joinRoom": Join(client); break;
            case "leaveRoom": Leave(client); break;
            case "bid":
                if (client.Room != null) Bid(client.Room, client.Seat, (int)m["bid"]);
                break;
            case "throwCard":
                if (client.Room != null) Throw(client.Room, client.Seat, (string)m["card_key"], false);
                break;
            case "chat":
                if (client.Room == null) break;
                JsonObject chat = Event("chat", "turn", client.Seat);
                if (m.ContainsKey("emoji")) chat["emoji"] = (int)m["emoji"];
                else chat["message"] = (string)m["message"];
                foreach (Seat other in client.Room.Humans.Where(s => s.Client != client)) other.Client.Send(chat.DeepClone().AsObject());
                break;
        }
    }

    /// <summary>Writes the accounts to their file when one has changed.</summary>
    void SaveAccounts()
    {
        string json = JsonSerializer.Serialize(accounts, AccountsJson);
        if (json == savedAccounts) return;
        File.WriteAllText(options.AccountsFile, json);
        savedAccounts = json;
    }

    void SignIn(Client client, Account account)
    {
        if (account == null)
        {
            client.Send(Event("error", "message", "Your account was not found. Please sign in again."));
            return;
        }
        client.Account = account;
        JsonObject profile = Coins(Event("profile", "user_id", account.Id, "user_name", account.Name, "login_type", account.LoginType, "token", account.Token ?? ""), account);
        profile["daily_bonus"] = account.BonusDay == DateTime.Today ? 0 : DailyBonus;
        client.Send(profile);
    }

    static JsonObject Coins(JsonObject m, Account a)
    {
        m["coins"] = a.Coins;
        m["level"] = a.Level;
        m["total_game_play"] = a.Games;
        m["win_game"] = a.Wins;
        return m;
    }

    static void SendCoins(Client client)
    {
        if (client.Account != null) client.Send(Coins(Event("coins"), client.Account));
    }

    /// <summary>For a test only, the server's side of the store stand-in's Pay: this transaction was paid, once.</summary>
    public static void MarkPaid(string transaction)
    {
        lock (paidTransactions) paidTransactions.Add(transaction);
    }

    void ValidateReceipt(Client client, string receipt)
    {
        string product = null, transaction = null;
        try
        {
            JsonObject r = JsonNode.Parse(receipt).AsObject();
            product = (string)r["ProductID"];
            transaction = (string)r["TransactionID"];
        }
        catch (Exception) { }
        var pack = Packs.FirstOrDefault(p => p.name == product);
        bool paid;
        lock (paidTransactions) paid = transaction != null && paidTransactions.Remove(transaction);
        if (client.Account == null || pack.name == null || !paid)
        {
            client.Send(Event("error", "message", "The purchase could not be verified."));
            return;
        }
        client.Account.ValidatedCoins += int.Parse(pack.value);
        client.Send(Event("receiptValid", "product_id", product));
    }

    void Friends(Client client, string ids)
    {
        var friends = new JsonArray();
        foreach (JsonNode id in JsonNode.Parse(ids).AsArray())
        {
            Account a = accounts.FirstOrDefault(x => x.FbId != null && x.FbId == (string)id);
            if (a == null) continue;
            friends.Add(new JsonObject
            {
                ["fb_id"] = a.FbId, ["name"] = a.Name, ["picture"] = "https://graph.facebook.com/" + a.FbId + "/picture?g&width=128&height=128",
                ["coins"] = a.Coins, ["online"] = clients.Any(c => c.Account == a),
            });
        }
        client.Send(Event("fbFriends", "friends", friends));
    }

    // ---- rooms ----

    JsonObject Players(Room room, int peer) => Event("roomPlayers", "peer_id", peer, "room_coin", Room.Stake, "players", new JsonArray(room.Seats.Select(s => (JsonNode)(s.Bot
        ? new JsonObject { ["user_id"] = "bot-" + s.Name, ["user_name"] = s.Name, ["level"] = 1, ["coins"] = 5000, ["total_game_play"] = 0, ["win_game"] = 0, ["login_type"] = "Bot" }
        : Coins(new JsonObject { ["user_id"] = s.Account.Id, ["user_name"] = s.Account.Name, ["login_type"] = s.Account.LoginType }, s.Account))).ToArray()));

    void SendPlayers(Room room)
    {
        for (int i = 0; i < room.Seats.Count; i++) room.Seats[i].Client?.Send(Players(room, i));
    }

    static void Broadcast(Room room, JsonObject m)
    {
        foreach (Seat s in room.Humans) s.Client.Send(m.DeepClone().AsObject());
    }

    void Join(Client client)
    {
        if (client.Account == null || client.Room != null) return;
        Room running = rooms.FirstOrDefault(r => r.Seats.Any(s => s.Account == client.Account));
        if (running != null)
        {
            Rejoin(client, running);
            return;
        }
        Room room = rooms.FirstOrDefault(r => !r.Running && r.Seats.Count < 4);
        if (room == null)
        {
            rooms.Add(room = new Room { StartAt = DateTime.Now.AddSeconds(options.WaitSeconds) });
        }
        client.Room = room;
        client.Seat = room.Seats.Count;
        room.Seats.Add(new Seat { Account = client.Account, Client = client, Name = client.Account.Name });
        if (room.Seats.Count == 4) room.StartAt = DateTime.Now;
        SendPlayers(room);
    }

    void Rejoin(Client client, Room room)
    {
        int seat = room.Seats.FindIndex(s => s.Account == client.Account);
        room.Seats[seat].Client = client;
        client.Room = room;
        client.Seat = seat;
        client.Send(Players(room, seat));
        if (!room.Running) return;
        client.Send(Event("rejoin", "round", room.Round, "cards", CardsJson(room.Seats[seat].Hand),
            "table", new JsonArray(room.Table.Select(t => (JsonNode)new JsonObject { ["turn"] = t.seat, ["card_key"] = t.card.Key }).ToArray()),
            "bids", new JsonArray(Enumerable.Range(0, 4).Where(i => room.Seats[i].Bid > 0).Select(i => (JsonNode)new JsonObject { ["turn"] = i, ["bid"] = room.Seats[i].Bid, ["win_hand"] = room.Seats[i].Won }).ToArray()),
            "rounds", RoundsJson(room)));
        if (room.Next == null)
            client.Send(Event("turn", "turn", room.Turn, "is_bid", room.IsBid, "time_left", Math.Max(0, (room.Deadline - DateTime.Now).TotalSeconds)));
    }

    void Leave(Client client)
    {
        Room room = client.Room;
        if (room == null) return;
        Close(room);
        foreach (Seat other in room.Humans.Where(s => s.Client != client))
            other.Client.Send(Event("roomBroken", "message", client.Account.Name + " left the table."));
        foreach (Seat s in room.Humans) s.Client.Room = null;
    }

    void Close(Room room) => rooms.Remove(room);

    void Disconnected(Client client)
    {
        Room room = client.Room;
        if (room == null) return;
        if (!room.Running)
        {
            Leave(client);
            return;
        }
        room.Seats[client.Seat].Client = null;
        client.Room = null;
        // A running room plays on for a seat whose player is away, until it finishes, so that the player can join it again.
    }

    void Tick(DateTime now)
    {
        foreach (Room room in rooms.ToList())
        {
            if (!room.Running)
            {
                if (now < room.StartAt) continue;
                for (int i = room.Seats.Count; i < 4; i++) room.Seats.Add(new Seat { Name = "Bot " + i });
                room.Running = true;
                SendPlayers(room);
                StartRound(room, 1);
            }
            else if (room.Next != null)
            {
                if (now < room.NextAt) continue;
                Action next = room.Next;
                room.Next = null;
                next();
            }
            else if (room.Seats[room.Turn].Bot ? now >= room.BotAt : now >= room.Deadline)
            {
                Seat seat = room.Seats[room.Turn];
                if (room.IsBid) Bid(room, room.Turn, seat.Bot ? BotBid(seat.Hand) : 1);
                else Throw(room, room.Turn, Choose(room, seat.Hand).Key, !seat.Bot);
            }
        }
    }

    void Later(Room room, double seconds, Action next)
    {
        room.NextAt = DateTime.Now.AddSeconds(seconds);
        room.Next = next;
    }

    static JsonArray CardsJson(IEnumerable<Card> cards) =>
        new JsonArray(cards.Select(c => (JsonNode)new JsonObject { ["card_type"] = c.Type, ["card_value"] = c.Value, ["card_key"] = c.Key }).ToArray());

    /// <summary>Spades, hearts, clubs, diamonds, each highest first, as the game sorts a hand.</summary>
    static List<Card> Sorted(IEnumerable<Card> hand) =>
        hand.OrderBy(c => Array.IndexOf(new[] { "Spade", "Heart", "Club", "Diamond" }, c.Type)).ThenByDescending(c => c.Value).ToList();

    void StartRound(Room room, int round)
    {
        room.Round = round;
        room.Dealer = (room.Dealer + 1) % 4;
        var deck = new List<Card>();
        foreach (string suit in new[] { "Club", "Heart", "Spade", "Diamond" })
            for (int r = 0; r < 13; r++)
                deck.Add(new Card(Ranks[r] + suit[0], suit, r + 2 + (suit == "Spade" ? 13 : 0)));
        deck = deck.OrderBy(_ => random.Next()).ToList();
        for (int i = 0; i < 4; i++)
        {
            Seat seat = room.Seats[i];
            seat.Hand = Sorted(deck.Skip(13 * i).Take(13));
            seat.Bid = seat.Won = 0;
            seat.Client?.Send(Event("newRound", "round", round, "cards", CardsJson(seat.Hand)));
        }
        room.Table.Clear();
        Later(room, options.PauseSeconds * 2, () => BeginTurn(room, (room.Dealer + 1) % 4, true));
    }

    void BeginTurn(Room room, int seat, bool bid)
    {
        room.Turn = seat;
        room.IsBid = bid;
        room.Deadline = DateTime.Now.AddSeconds(options.TurnSeconds);
        room.BotAt = DateTime.Now.AddSeconds(options.BotSeconds);
        Broadcast(room, Event("turn", "turn", seat, "is_bid", bid, "time_left", options.TurnSeconds));
    }

    void Bid(Room room, int seat, int bid)
    {
        if (!room.Running || room.Next != null || room.Turn != seat || !room.IsBid) return;
        room.Seats[seat].Bid = Math.Clamp(bid, 1, 8);
        Broadcast(room, Event("bid", "turn", seat, "bid", room.Seats[seat].Bid, "win_hand", 0));
        int next = (seat + 1) % 4;
        BeginTurn(room, next, next != (room.Dealer + 1) % 4);
    }

    /// <summary>The card now taking the trick: a higher card of its suit takes over, and any spade over another suit.</summary>
    static (int seat, Card card) Highest(List<(int seat, Card card)> table)
    {
        (int seat, Card card) best = table[0];
        foreach (var t in table.Skip(1))
            if (t.card.Type == best.card.Type ? t.card.Value > best.card.Value : t.card.Type == "Spade") best = t;
        return best;
    }

    /// <summary>Follow the led suit; without it, a spade when your top spade beats the trick; else anything.</summary>
    static bool Legal(Room room, List<Card> hand, Card card)
    {
        if (room.Table.Count == 0) return true;
        string led = room.Table[0].card.Type;
        if (hand.Any(c => c.Type == led)) return card.Type == led;
        List<Card> spades = hand.Where(c => c.Type == "Spade").ToList();
        if (spades.Count > 0 && spades.Max(c => c.Value) > Highest(room.Table).card.Value) return card.Type == "Spade";
        return true;
    }

    static int BotBid(List<Card> hand) => Math.Max(1, hand.Count(c => c.Type == "Spade" ? c.Value > 24 : c.Value > 12));

    /// <summary>For a bot or a seat out of time: lead the highest non-spade; follow with the highest card if it wins, else the lowest.</summary>
    static Card Choose(Room room, List<Card> hand)
    {
        List<Card> legal = hand.Where(c => Legal(room, hand, c)).OrderBy(c => c.Value).ToList();
        if (room.Table.Count == 0) return legal.LastOrDefault(c => c.Type != "Spade") ?? legal.First();
        Card top = legal.Last();
        var trial = room.Table.Concat(new[] { (-1, top) }).ToList();
        return Highest(trial).seat == -1 ? top : legal.First();
    }

    void Throw(Room room, int seat, string key, bool auto)
    {
        if (!room.Running || room.Next != null || room.Turn != seat || room.IsBid) return;
        List<Card> hand = room.Seats[seat].Hand;
        Card card = hand.FirstOrDefault(c => c.Key == key);
        if (card == null || !Legal(room, hand, card)) return;
        hand.Remove(card);
        room.Table.Add((seat, card));
        Broadcast(room, Event("cardThrown", "turn", seat, "card_key", key, "auto", auto));
        if (room.Table.Count < 4)
        {
            BeginTurn(room, (seat + 1) % 4, false);
            return;
        }
        int winner = Highest(room.Table).seat;
        Seat w = room.Seats[winner];
        w.Won++;
        Later(room, options.PauseSeconds, () =>
        {
            Broadcast(room, Event("trickWon", "turn", winner, "win_hand", w.Won, "bid", w.Bid));
            room.Table.Clear();
            // The players' screens collect the trick before the next turn comes.
            Later(room, options.PauseSeconds, () =>
            {
                if (w.Hand.Count > 0) BeginTurn(room, winner, false);
                else EndRound(room);
            });
        });
    }

    static float Score(int bid, int won) =>
        won == bid ? bid : won < bid ? -bid : float.Parse(bid + "." + (won - bid), System.Globalization.CultureInfo.InvariantCulture);

    static JsonArray RoundsJson(Room room)
    {
        var rounds = new JsonArray();
        for (int r = 0; r < room.Seats[0].Points.Count; r++)
            for (int i = 0; i < 4; i++)
                rounds.Add(new JsonObject
                {
                    ["turn_id"] = i, ["round"] = r + 1, ["points"] = room.Seats[i].Points[r],
                    ["total_points"] = (float)Math.Round(room.Seats[i].Points.Take(r + 1).Sum(), 1),
                });
        return rounds;
    }

    void EndRound(Room room)
    {
        foreach (Seat s in room.Seats) s.Points.Add(Score(s.Bid, s.Won));
        Broadcast(room, Event("roundScore", "round", room.Round, "rounds", RoundsJson(room)));
        if (room.Round < 5) Later(room, options.PauseSeconds * 2, () => StartRound(room, room.Round + 1));
        else Later(room, options.PauseSeconds, () => Finish(room));
    }

    void Finish(Room room)
    {
        List<int> ranking = Enumerable.Range(0, 4).OrderByDescending(room.Total).ToList();
        int[] prizes = { 3 * Room.Stake, Room.Stake, 0, 0 };
        var winners = new JsonArray();
        for (int rank = 0; rank < 4; rank++)
        {
            Seat s = room.Seats[ranking[rank]];
            if (!s.Bot)
            {
                s.Account.Games++;
                if (rank == 0) s.Account.Wins++;
                s.Account.Coins += prizes[rank] - Room.Stake;
            }
            winners.Add(new JsonObject
            {
                ["user_id"] = s.Bot ? "bot-" + s.Name : s.Account.Id, ["user_name"] = s.Name, ["peer_id"] = ranking[rank].ToString(),
                ["total_points"] = room.Total(ranking[rank]), ["winning_coins"] = prizes[rank],
            });
        }
        Broadcast(room, Event("winners", "winners", winners));
        SaveAccounts();
        foreach (Seat s in room.Humans.ToList())
        {
            SendCoins(s.Client);
            s.Client.Room = null;
        }
        Close(room);
    }
}
