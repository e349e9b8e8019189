/*
 * Drives the game's network paths against the test server Play.server, a Peer that plays the other
 * side, and a raw TcpListener used to cause connection faults. Messages are one JSON object per
 * line, ending in '^', and their "do" field names the request. The game sends 0, 1 and 5 in these
 * tests, while server pushes carry negative values that ReciveVO.createByMessage turns into typed
 * objects. Tests that stop Play.server restart it in finally, so later tests find it running. The
 * last two tests check the message and step parsers without any connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

public class OnlineTests
{
    [Fact]
    public void profileFromTheServerShowsOnTheStartPanelAndIsStored()
    {
        Main main = Play.start();
        // Waiting a little over a second lets both countdowns tick once, so the daily one reads
        // 23:59:5x and the regular one 59:5x, whatever the exact last digit.
        Scene.wait(1.1f);
        Assert.Equal("400", Play.text("moneyText"));
        Assert.Equal("я первобум", Play.text("ratingText"));
        Assert.NotEqual("0", Play.text("countPlayersOnline"));
        Assert.StartsWith("23:59:5", Play.text("freeMoneyDayText"));
        Assert.StartsWith("59:5", Play.text("freeMoneyRegularText"));
        // Passes when the day-bonus button is hidden, and also when it shows but the press is
        // refused.
        Assert.False(Play.shows("freeMoneyDayButton") && Scene.press("freeMoneyDayButton"));
        // The profile from the server must also have been written to storage, since a fresh UserVO
        // loaded from it carries the same grenades and money.
        UserVO stored = new UserVO();
        Storage.loadUserFromStorage(stored);
        Assert.Equal(3, stored.itemGrenade);
        Assert.Equal(400, stored.money);
    }

    [Fact]
    public void withNoServerAnAlertAndTheStoredProfile()
    {
        Play.newDevice();
        UserVO stored = new UserVO();
        stored.money = 777;
        stored.multWin = 30;
        // The profile is stored before the server stops, so the offline start has only storage to
        // show.
        Storage.saveUserToStorage(stored);
        Play.server.stop();
        try
        {
            Scene.build();
            Play.waitFor(() => Play.shows("alertDialog"));
            Assert.Equal("Ошибка соединения", Play.text("alertDialogCaption"));
            Play.waitFor(() => Play.text("moneyText") == "777");
            // Thirty multiplayer wins give a different rank title from the zero-win profile of the
            // first test.
            Assert.Equal("я бомбардир", Play.text("ratingText"));
        }
        finally
        {
            // Restarted even when an assert fails, because every other test needs the server.
            Play.server.start();
        }
    }

    [Fact]
    public void aClosedConnectionIsLeftAndMadeAgainAndAMessageSplitBetweenReadsArrivesWhole()
    {
        Play.newDevice();
        Play.server.stop();
        // The listener takes the server's place, and each acceptWithProfile call expects the game
        // to dial it.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 8000);
        listener.Start();
        try
        {
            Main main = Scene.build();
            StreamReader reader;
            // The first connection is closed right after the profile. The second accept proves
            // that pressing multiplayer makes a new connection instead of reusing the dead one.
            acceptWithProfile(listener, out reader).Close();
            Thread.Sleep(200);
            Assert.True(Scene.press("multiplayer"));
            NetworkStream stream = acceptWithProfile(listener, out reader).GetStream();
            // A multiplayer request goes out as do 1.
            Assert.Equal(1, readDo(reader));
            byte[] answer = Encoding.UTF8.GetBytes("{\"do\":1,\"result\":1,\"grid\":\"" + new string('0', 80) + "\",\"status\":2,\"opponentWin\":0,\"opponentName\":\"Иван\"}^\n");
            // The cut is 5 bytes before the end. The tail is a quote, a brace, '^' and a newline
            // (4 bytes) plus the second byte of the last Cyrillic letter, so the game must join a
            // character split across reads before it parses.
            int half = answer.Length - 5;
            stream.Write(answer, 0, half);
            Thread.Sleep(200);
            stream.Write(answer, half, answer.Length - half);
            Play.waitFor(() => main.game.isPlaying);
            Assert.Equal("Иван первобум", Play.text("enemyName"));

            // The server goes away while the step waits for its answer.
            Scene.wait(1.1f);
            // Tapping a cell sends a step (do 5). Closing the stream before any answer must raise
            // the receive-error alert, not hang the game.
            Scene.tap(0, 0);
            Assert.Equal(5, readDo(reader));
            stream.Close();
            Play.waitFor(() => Play.shows("alertDialog"));
            Assert.Equal("Ошибка при получении данных", Play.text("alertDialogCaption"));
        }
        finally
        {
            listener.Stop();
            Play.server.start();
        }
    }

    /// <summary>Plays the server: takes the game's connection and answers its profile request.</summary>
    private static TcpClient acceptWithProfile(TcpListener listener, out StreamReader reader)
    {
        // The accept runs asynchronously, so the game keeps running through Play.waitFor while it
        // dials, and Result is only read once the task has completed.
        Task<TcpClient> accept = listener.AcceptTcpClientAsync();
        Play.waitFor(() => accept.IsCompleted);
        reader = new StreamReader(accept.Result.GetStream());
        // The game's first message on every connection is the profile request, do 0.
        Assert.Equal(0, readDo(reader));
        // Money 400 and 3 of each item, framed with '^' and a newline like the game's own
        // messages.
        byte[] profile = Encoding.UTF8.GetBytes("{\"do\":0,\"vkUID\":0,\"userId\":7,\"money\":400,\"win\":0,\"gameCount\":0,\"gameId\":0,\"status\":0,\"i1\":3,\"i2\":3,\"i3\":3,\"a1\":60,\"a2\":60,\"online\":1}^\n");
        accept.Result.GetStream().Write(profile, 0, profile.Length);
        return accept.Result;
    }

    private static int readDo(StreamReader reader)
    {
        // The line is read asynchronously and Result is only taken after completion, so it never
        // blocks. TrimEnd removes the '^' frame mark before JSON parsing.
        Task<string> line = reader.ReadLineAsync();
        Play.waitFor(() => line.IsCompleted);
        return JsonDocument.Parse(line.Result.TrimEnd('^')).RootElement.GetProperty("do").GetInt32();
    }

    [Fact]
    public void waitingCancelAndAGameOnTheWaitingPlayersBoard()
    {
        Main main = Play.start();
        Peer peer = new Peer();
        Assert.True(Scene.press("multiplayer"));
        Play.waitFor(() => Play.shows("waitOpponentDialog"));
        Assert.StartsWith("Совет:", Play.text("waitOpponentDialogText"));
        Assert.True(Scene.press("waitCancel"));
        Assert.False(Play.shows("waitOpponentDialog"));
        // Gives the cancel time to reach the server before the peer asks for a game.
        Thread.Sleep(200);
        peer.send("{\"do\":1,\"grid\":\"" + new string('2', 80) + "\"}");
        // Result 0 tells the peer that nobody is waiting, which proves the cancel removed this
        // player from the queue.
        Assert.Equal(0, peer.read(1).GetProperty("result").GetInt32());

        Assert.True(Scene.press("multiplayer"));
        Play.waitFor(() => main.game.isPlaying);
        // Read(-1) takes the start-game push, which reports status 2 to the peer.
        Assert.Equal(2, peer.read(-1).GetProperty("status").GetInt32());
        // The board comes from the grid the peer sent, so all 80 cells are colour 2.
        Assert.Equal(Enumerable.Repeat(2, 80), main.grid.saveToArray());
        Assert.True(main.game.isMultiplayer);
        // The player who joins a waiting peer does not move first.
        Assert.False(main.game.isPlayerStep);
        Assert.Equal("противник первобум", Play.text("enemyName"));
        Assert.Equal("противник:", Play.text("stepBy"));

        // A do 8 message from the peer ends the game as a win for this player.
        peer.send("{\"do\":8}");
        Play.waitFor(() => Play.shows("winDialog"));
        Assert.True(Play.shows("winDialogMultiplayerCaption"));
    }

    [Fact]
    public void stepsGoThroughTheServerTheOpponentsAreReplayedAndATimeoutResyncs()
    {
        Main main = Play.start();
        Peer peer = new Peer();
        Play.startMultiplayer(peer);
        Assert.False(Play.shows("waitOpponentDialog"));
        List<Bomb> group = main.grid.findRandomOneColorBombs();
        Scene.tap(group[0].xIndex, group[0].yIndex);
        JsonElement step = peer.read(-2);
        Assert.Equal(0, step.GetProperty("type").GetInt32());
        // For example, a group of 3 sends three new colours and a percent of 97.
        Assert.Equal(group.Count, step.GetProperty("newBombsColorIndex").GetString().Length);
        Assert.Equal(100 - group.Count, step.GetProperty("percent").GetInt32());
        Play.waitFor(() => Play.text("enemyPercent") == 100 - group.Count + "%");
        Assert.False(main.game.isPlayerStep);

        // A step sent off turn waits for an answer that never comes; the opponent's step still gets through.
        main.sendMultiplayerStep(new StepVO(0, 0, 0, new List<int> { 1 }, null));
        Thread.Sleep(200);
        // Board taken before the opponent's step, so the step can be replayed below and compared.
        int[] before = main.grid.saveToArray();
        Bomb target = main.grid.findRandomOneColorBombs()[0];
        string ones = new string('1', 80);
        peer.step(0, StepVO.getStrBombPos(target.xIndex, target.yIndex), "0123401234", ones);
        Play.waitFor(() => main.game.isPlayerStep);
        int[] after = main.grid.saveToArray();
        // The opponent's step brought ten new colours ("0123401234"), so the player drops from 100
        // to 90.
        Play.waitFor(() => Play.text("playerPercent") == "90%");
        List<int> added;
        main.grid.loadFromArray(before);
        // Replaying the same blast with the same colour list on the earlier board must give the
        // board the game reached, so opponent steps are applied deterministically.
        main.grid.bombBoom(main.grid.getBomb(target.xIndex, target.yIndex), out added, Utils.strToListInt("0123401234"));
        Assert.Equal(after, main.grid.saveToArray());

        // The player makes no move here, so the turn times out and the board is resynced to the
        // all-ones grid given to the peer, with the fluctuation hint.
        Play.waitFor(() => !main.game.isPlayerStep);
        Assert.Equal(ones, Utils.intArrayToStr(main.grid.saveToArray()));
        Assert.Equal("Ой, случайная флуктуация!", Play.text("hintText"));

        peer.step(0, "00", new string('1', 100), ones);
        Play.waitFor(() => Play.shows("loseDialog"));
        Assert.True(Scene.press("loseOk"));
        Assert.True(Play.shows("centerPanel"));
        Assert.True(Play.shows("banner"));
        // The board stays for 7.9 s after the lose dialog. Another 0.2 s (8.1 s in all) brings
        // back the start panel.
        Scene.wait(7.9f);
        Assert.True(Play.shows("game"));
        Scene.wait(0.2f);
        Assert.True(Play.shows("startPanel"));
        Assert.False(Play.shows("game"));
    }

    [Fact]
    public void aGrenadeDraggedOntoTheBoardBlastsFiveBombsAndGoesToTheOpponent()
    {
        Main main = Play.start();
        Peer peer = new Peer();
        Play.startMultiplayer(peer);
        Scene.drag("grenade", 0, 0);
        JsonElement step = peer.read(-2);
        Assert.Equal(1, step.GetProperty("type").GetInt32());
        // The drag ended on (0,0), but the blast centres one cell inside at (1,1). The pairs read
        // (1,1), (0,1), (2,1), (1,0), (1,2), and five blasted bombs give 100 - 5 = 95.
        Assert.Equal("1101211012", step.GetProperty("boomXY").GetString());
        Assert.Equal(5, step.GetProperty("newBombsColorIndex").GetString().Length);
        Assert.Equal(95, step.GetProperty("percent").GetInt32());
        // One grenade is used up, and the dragged copy is gone while the shop icon shows again.
        Assert.Equal(2, main.userVO.itemGrenade);
        Assert.True(Play.shows("grenade"));
        Assert.False(Play.shows("grenade(Clone)"));
        peer.send("{\"do\":8}");
        Play.waitFor(() => Play.shows("winDialog"));
    }

    [Fact]
    public void exitGivesTheOpponentTheWinAndASingleGameJustStops()
    {
        Main main = Play.start();
        Peer peer = new Peer();
        Play.startMultiplayer(peer);
        Assert.True(Scene.press("exit"));
        Assert.Equal("Выйти из игры? Победа достанется сопернику.", Play.text("exitDialogText"));
        Assert.True(Scene.press("exitOk"));
        // Leaving a multiplayer game is sent to the peer as a -3 push with status 4.
        Assert.Equal(4, peer.read(-3).GetProperty("status").GetInt32());
        Assert.False(Play.shows("exitDialog"));
        Assert.True(Play.shows("centerPanel"));
        Scene.wait(8.1f);
        Assert.True(Play.shows("startPanel"));
        // The forfeited game is counted once the server answers.
        Play.waitFor(() => main.userVO.multGame == 1);

        // In a single game, confirming exit ends it at once, with no countdown.
        Assert.True(Scene.press("single"));
        Assert.True(Scene.press("exit"));
        Assert.True(Scene.press("exitOk"));
        Assert.False(main.game.isPlaying);
        Assert.True(Play.shows("startPanel"));
    }

    [Fact]
    public void serverMessagesBecomeTheirReciveVOAndOthersNull()
    {
        // Each negative do maps to its own class: -1 start, -2 opponent step, -3 status only, -4
        // step timeout with the grid kept as a string.
        ReciveStartGameVO start = (ReciveStartGameVO)ReciveVO.createByMessage("{\"do\":-1,\"grid\":\"0123\",\"status\":2,\"opponentWin\":30,\"opponentName\":\"Вася\"}^");
        Assert.Equal(new[] { 0, 1, 2, 3 }, start.grid);
        Assert.Equal(2, start.status);
        Assert.Equal(30, start.opponentWin);
        Assert.Equal("Вася", start.opponentName);
        ReciveOpponentStepVO step = (ReciveOpponentStepVO)ReciveVO.createByMessage("{\"do\":-2,\"type\":2,\"boomXY\":\"0011\",\"newBombsColorIndex\":\"34\",\"status\":5,\"percent\":0,\"opponentPercent\":80}^");
        Assert.Equal(2, step.stepVO.boomBombsXY.Count);
        Assert.Equal(new[] { 3, 4 }, step.stepVO.newBombsColorIndex);
        Assert.Equal(5, step.status);
        Assert.Equal(80, step.opponentPercent);
        Assert.Equal(4, ReciveVO.createByMessage("{\"do\":-3,\"status\":4}^").status);
        Assert.Equal("0123", ((ReciveStepTimeoutVO)ReciveVO.createByMessage("{\"do\":-4,\"grid\":\"0123\",\"status\":3}^")).gridStr);
        // An unknown do, or a -2 step lacking its fields, gives null instead of throwing. Text
        // that is not JSON reads as do -1.
        Assert.Null(ReciveVO.createByMessage("{\"do\":-9}^"));
        Assert.Null(ReciveVO.createByMessage("{\"do\":-2,\"type\":0}^"));
        Assert.Equal(-1, ReciveVO.getDoID("not json"));
    }

    [Fact]
    public void stepsParseForEachTypeAndRefuseABadOne()
    {
        // Coordinates are digit pairs, x then y, so "34" is bomb (3,4) and "1101" is cells (1,1)
        // and (0,1).
        StepVO boom = StepVO.create(0, "34", "012");
        Assert.Equal((3, 4), (boom.bombX, boom.bombY));
        Assert.Equal(new[] { 0, 1, 2 }, boom.newBombsColorIndex);
        StepVO grenade = StepVO.create(1, "1101", "01");
        Assert.Equal(new[] { (1, 1), (0, 1) }, grenade.boomBombsXY.Select(c => (c.x, c.y)));
        Assert.Empty(StepVO.create(3, "", "").newBombsColorIndex);
        // An odd-length coordinate string and an unknown type 4 both throw, while type 3 accepts
        // empty strings.
        Assert.ThrowsAny<Exception>(() => StepVO.create(2, "110", "0"));
        Assert.ThrowsAny<Exception>(() => StepVO.create(4, "", ""));
        StepVO sent = new StepVO(0, 3, 4, new List<int> { 1, 2 }, new[] { 0, 1 });
        // Building a step formats the same fields back: bomb (3,4) becomes "34", and each list of
        // digits becomes a string.
        Assert.Equal(("34", "12", "01"), (sent.boomXY, sent.newBombsColorIndexStr, sent.gridStr));
    }
}
