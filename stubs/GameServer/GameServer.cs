// Stand-in for the game's TCP server (a game's server is not rebuilt): it keeps everything in
// memory and answers the messages that the game's commands send, one JSON object then '^' and a
// newline each. An answer carries the command's "do"; a message of its own a negative one.
// Beside it, a stand-in for the game's web server answers lead.php, the offer check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

/// <summary>
/// Each accepted connection gets a Player and its own reader thread. The readers, the turn watcher
/// and the lead.php thread all take lock(this) around the shared profiles, players, games and
/// waiting fields. Profiles are keyed by device id and never removed, so reconnecting with the same
/// id brings back the same money and items. Two players who ask for a game one after the other are
/// paired into a game, and watchTurns hands the turn over in any game whose turn time has run out,
/// telling both players.
/// </summary>
public class GameServer
{
    class Profile
    {
        public int userId;
        public int money = 400;
        public int win;
        public int gameCount;
        public int[] items = { 3, 3, 3 };
        public DateTime dayBonusAt;
        public DateTime regularBonusAt;
        public int vkUID;
        public string name = "";
    }

    class Player
    {
        public Stream stream;
        public Profile profile;
        public Game game;
        public string grid;
        public int life;
    }

    class Game
    {
        public int id;
        public Player[] players;
        public string grid;
        public Player turn;
        public DateTime turnEnd;

        public Player other(Player player)
        {
            return players[0] == player ? players[1] : players[0];
        }
    }

    /// <summary>A player on turn who sends no step within it loses the turn; longer than the game's 7 s.</summary>
    public double turnSeconds = 10;
    public int dayBonusSeconds = 86400;
    public int regularBonusSeconds = 3600;
    private static readonly int[] prices = { 100, 150, 120 };
    private const int DAY_BONUS_MONEY = 300;
    private const int REGULAR_BONUS_MONEY = 50;
    private const int OFFER_MONEY = 200;
    private readonly HashSet<int> offersDone = new HashSet<int>();

    private TcpListener listener;
    private HttpListener web;
    private readonly Dictionary<string, Profile> profiles = new Dictionary<string, Profile>();
    private readonly List<Player> players = new List<Player>();
    private readonly List<Game> games = new List<Game>();
    private Player waiting;
    private int lastId;

    public GameServer()
    {
        new Thread(watchTurns) { IsBackground = true }.Start();
    }

    /// <summary>Listens on 127.0.0.1, port 8000 for the game; lead.php on port 8001.</summary>
    public void start()
    {
        listener = new TcpListener(IPAddress.Loopback, 8000);
        listener.Start();
        new Thread(accept) { IsBackground = true }.Start(listener);
        if (web == null)
        {
            web = new HttpListener();
            web.Prefixes.Add("http://127.0.0.1:8001/app_bubble/");
            web.Start();
            new Thread(answerOffers) { IsBackground = true }.Start();
        }
    }

    /// <summary>The offer service behind lead.php: only a test's own call marks a user's offer done.</summary>
    public void completeOffer(int userId)
    {
        lock (this) offersDone.Add(userId);
    }

    /// <summary>lead.php: result 1 once for a user whose offer is done, and the offer's money added.</summary>
    private void answerOffers()
    {
        while (true)
        {
            HttpListenerContext context = web.GetContext();
            int userId = int.Parse(context.Request.QueryString["user_id"]);
            bool done;
            lock (this)
            {
                done = offersDone.Remove(userId);
                if (done)
                    profiles.Values.First(p => p.userId == userId).money += OFFER_MONEY;
            }
            byte[] bytes = Encoding.UTF8.GetBytes("{\"result\":" + (done ? 1 : 0) + "}");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    /// <summary>Stops listening; the connections that are open stay open.</summary>
    public void stop()
    {
        listener.Stop();
    }

    private void accept(object state)
    {
        try
        {
            while (true)
            {
                TcpClient client = ((TcpListener)state).AcceptTcpClient();
                Player player = new Player { stream = client.GetStream() };
                lock (this) players.Add(player);
                new Thread(() => read(player)) { IsBackground = true }.Start();
            }
        }
        catch (Exception)
        {
            // stopped
        }
    }

    private void read(Player player)
    {
        StreamReader reader = new StreamReader(player.stream, Encoding.UTF8);
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                try
                {
                    using (JsonDocument message = JsonDocument.Parse(line.TrimEnd('^')))
                        lock (this) handle(player, message.RootElement);
                }
                catch (Exception e) when (!(e is IOException))
                {
                    Console.WriteLine("GameServer: " + line + ": " + e.Message);
                }
            }
        }
        catch (IOException)
        {
        }
        lock (this)
        {
            players.Remove(player);
            if (waiting == player) waiting = null;
            leave(player);
        }
    }

    private static string str(JsonElement message, string name)
    {
        return message.GetProperty(name).GetString();
    }

    private void handle(Player player, JsonElement message)
    {
        int doId = message.GetProperty("do").GetInt32();
        switch (doId)
        {
            case 0:
                string deviceId = str(message, "deviceId");
                if (!profiles.ContainsKey(deviceId))
                    profiles[deviceId] = new Profile { userId = ++lastId, dayBonusAt = DateTime.Now.AddSeconds(dayBonusSeconds), regularBonusAt = DateTime.Now.AddSeconds(regularBonusSeconds) };
                player.profile = profiles[deviceId];
                sendProfile(player, doId);
                break;
            case 10:
                sendProfile(player, doId);
                break;
            case 1:
                newGame(player, str(message, "grid"));
                break;
            case 2:
                if (waiting == player) waiting = null;
                break;
            case 5:
                step(player, message);
                break;
            case 8:
                leave(player);
                break;
            case 6:
                buy(player, message.GetProperty("type").GetInt32());
                break;
            case 7:
                action(player, message.GetProperty("type").GetInt32());
                break;
            case 9:
                player.profile.vkUID = int.Parse(str(message, "uid"));
                player.profile.name = str(message, "firstName") + " " + str(message, "lastName");
                break;
        }
    }

    private void send(Player player, Dictionary<string, object> message)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(message) + "^\n");
        try
        {
            player.stream.Write(bytes, 0, bytes.Length);
        }
        catch (IOException)
        {
        }
    }

    private static int secondsTill(DateTime time)
    {
        return Math.Max(0, (int)Math.Ceiling((time - DateTime.Now).TotalSeconds));
    }

    private Dictionary<string, object> profileFields(Player player, int doId)
    {
        Profile profile = player.profile;
        return new Dictionary<string, object>
        {
            ["do"] = doId, ["vkUID"] = profile.vkUID, ["userId"] = profile.userId, ["money"] = profile.money,
            ["win"] = profile.win, ["gameCount"] = profile.gameCount, ["gameId"] = player.game == null ? 0 : player.game.id,
            ["status"] = player.game != null ? (player.game.turn == player ? 2 : 3) : waiting == player ? 1 : 0,
            ["i1"] = profile.items[0], ["i2"] = profile.items[1], ["i3"] = profile.items[2],
            ["a1"] = secondsTill(profile.dayBonusAt), ["a2"] = secondsTill(profile.regularBonusAt), ["online"] = players.Count
        };
    }

    private void sendProfile(Player player, int doId)
    {
        send(player, profileFields(player, doId));
    }

    /// <summary>An item for its price when the money is enough; a money pack is a payment, and none is made here.</summary>
    private void buy(Player player, int type)
    {
        Profile profile = player.profile;
        bool result = type >= 1 && type <= 3 && profile.money >= prices[type - 1];
        if (result)
        {
            profile.money -= prices[type - 1];
            profile.items[type - 1]++;
        }
        Dictionary<string, object> answer = profileFields(player, 6);
        answer["result"] = result ? 1 : 0;
        send(player, answer);
    }

    /// <summary>The day (1) or the regular (2) bonus, once its countdown is over; the countdown starts again.</summary>
    private void action(Player player, int type)
    {
        Profile profile = player.profile;
        bool isDay = type == 1;
        DateTime bonusAt = isDay ? profile.dayBonusAt : profile.regularBonusAt;
        if (bonusAt > DateTime.Now)
        {
            send(player, new Dictionary<string, object> { ["do"] = 7, ["result"] = 0 });
            return;
        }
        int nextSeconds = isDay ? dayBonusSeconds : regularBonusSeconds;
        int incMoney = isDay ? DAY_BONUS_MONEY : REGULAR_BONUS_MONEY;
        if (isDay)
            profile.dayBonusAt = DateTime.Now.AddSeconds(nextSeconds);
        else
            profile.regularBonusAt = DateTime.Now.AddSeconds(nextSeconds);
        profile.money += incMoney;
        send(player, new Dictionary<string, object> { ["do"] = 7, ["result"] = 1, ["nextSeconds"] = nextSeconds, ["incMoney"] = incMoney });
    }

    /// <summary>With another player waiting, a game starts on its board and it moves first; else the asker waits.</summary>
    private void newGame(Player player, string grid)
    {
        if (waiting == null || waiting == player)
        {
            waiting = player;
            player.grid = grid;
            send(player, new Dictionary<string, object> { ["do"] = 1, ["result"] = 0, ["grid"] = grid, ["status"] = 1 });
            return;
        }
        Player first = waiting;
        waiting = null;
        Game game = new Game { id = ++lastId, players = new[] { first, player }, grid = first.grid, turn = first, turnEnd = DateTime.Now.AddSeconds(turnSeconds) };
        games.Add(game);
        first.game = player.game = game;
        first.life = player.life = 100;
        send(player, new Dictionary<string, object> { ["do"] = 1, ["result"] = 1, ["grid"] = game.grid, ["status"] = 3, ["opponentWin"] = first.profile.win, ["opponentName"] = first.profile.name });
        send(first, new Dictionary<string, object> { ["do"] = -1, ["grid"] = game.grid, ["status"] = 2, ["opponentWin"] = player.profile.win, ["opponentName"] = player.profile.name });
    }

    /// <summary>The new bombs come off the opponent's life; a medkit adds 14; an item is used up; the turn passes.</summary>
    private void step(Player player, JsonElement message)
    {
        Game game = player.game;
        if (game == null || game.turn != player)
            return;
        Player opponent = game.other(player);
        int type = message.GetProperty("type").GetInt32();
        string boomXY = str(message, "boomXY");
        string newBombs = str(message, "newBombsColorIndex");
        opponent.life = Math.Max(0, opponent.life - newBombs.Length);
        if (type == 3)
            player.life += 14;
        if (type >= 1 && type <= 3)
            player.profile.items[type - 1]--;
        game.grid = str(message, "grid");
        game.turn = opponent;
        game.turnEnd = DateTime.Now.AddSeconds(turnSeconds);
        bool isEnd = opponent.life == 0;
        send(player, new Dictionary<string, object> { ["do"] = 5, ["type"] = type, ["boomXY"] = boomXY, ["newBombsColorIndex"] = newBombs, ["status"] = isEnd ? 4 : 3, ["percent"] = player.life, ["opponentPercent"] = opponent.life });
        send(opponent, new Dictionary<string, object> { ["do"] = -2, ["type"] = type, ["boomXY"] = boomXY, ["newBombsColorIndex"] = newBombs, ["status"] = isEnd ? 5 : 2, ["percent"] = opponent.life, ["opponentPercent"] = player.life });
        if (isEnd)
            end(game, player);
    }

    private void leave(Player player)
    {
        if (player.game == null)
            return;
        Player opponent = player.game.other(player);
        send(opponent, new Dictionary<string, object> { ["do"] = -3, ["status"] = 4 });
        end(player.game, opponent);
    }

    private void end(Game game, Player winner)
    {
        games.Remove(game);
        foreach (Player player in game.players)
        {
            player.profile.gameCount++;
            player.game = null;
        }
        winner.profile.win++;
    }

    private void watchTurns()
    {
        while (true)
        {
            Thread.Sleep(50);
            lock (this)
            {
                foreach (Game game in games.Where(g => g.turnEnd < DateTime.Now))
                {
                    game.turn = game.other(game.turn);
                    game.turnEnd = DateTime.Now.AddSeconds(turnSeconds);
                    foreach (Player player in game.players)
                        send(player, new Dictionary<string, object> { ["do"] = -4, ["grid"] = game.grid, ["status"] = game.turn == player ? 2 : 3 });
                }
            }
        }
    }
}
