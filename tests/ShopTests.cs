/*
 * Covers purchases, bonuses, offers, rating, stored settings and the stacking of dialogs, checking
 * results on the on-screen texts and on main.userVO. Most results arrive from the server, so
 * assertions wait with Play.waitFor instead of reading at once. Tests that change Play.server put
 * it back in finally.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

public class ShopTests
{
    [Fact]
    public void itemsAreBoughtUntilTheMoneyRunsOutAndAPackIsRefused()
    {
        Main main = Play.start();
        Assert.True(Scene.press("buyMoney"));
        // The 600 pack is refused, and the refusal shows as the need-more-money dialog.
        Assert.True(Scene.press("buyMoney600"));
        Play.waitFor(() => Play.shows("needMoreMoneyDialog"));
        Assert.True(Scene.press("needMoreMoneyClose"));
        Assert.True(Scene.press("buyMoneyClose"));

        Assert.True(Scene.press("shop"));
        Assert.True(Scene.press("buyGrenade"));
        // One grenade takes the money from 400 to 300 and raises the grenade count to 4.
        Play.waitFor(() => Play.text("moneyText") == "300");
        Assert.Equal(4, main.userVO.itemGrenade);
        // A double tap: the second answer comes when no command waits for it.
        Assert.True(Scene.press("buyDinamite"));
        Assert.True(Scene.press("buyDinamite"));
        // Lets the second dinamite answer arrive before the next command, which must not take that
        // answer as its own.
        Thread.Sleep(200);
        // Both dinamite buys have spent the remaining 300, so the life purchase is refused and
        // itemIncLife stays at 3.
        Assert.True(Scene.press("buyIncLife"));
        Play.waitFor(() => Play.shows("needMoreMoneyDialog"));
        Assert.Equal(3, main.userVO.itemIncLife);
        Assert.True(Scene.press("needMoreMoneyBuy"));
        Assert.True(Play.shows("buyMoneyDialog"));
        // Each close must succeed in order, since the && chain stops at the first press that
        // fails.
        Assert.True(Scene.press("buyMoneyClose") && Scene.press("needMoreMoneyClose") && Scene.press("shopClose"));
        Play.waitFor(() => Play.text("moneyText") == "0");
        Assert.Equal(5, main.userVO.itemDinamite);
    }

    [Fact]
    public void aBonusIsCollectedWhenItsCountdownEndsAndRefusedBefore()
    {
        // Zero only while the game starts, so just the first profile has a ready regular bonus.
        // Restoring it in finally makes the next countdown a full hour again.
        Play.server.regularBonusSeconds = 0;
        Main main;
        try
        {
            main = Play.start();
        }
        finally
        {
            Play.server.regularBonusSeconds = 3600;
        }
        Scene.wait(1.1f);
        Assert.True(Scene.press("freeMoneyRegularButton"));
        // The regular bonus adds 50: 400 + 50 = 450.
        Play.waitFor(() => Play.text("moneyText") == "450");
        Scene.wait(1.1f);
        Assert.StartsWith("59:5", Play.text("freeMoneyRegularText"));
        Assert.False(Scene.press("freeMoneyRegularButton"));
        // Calls the day bonus directly, skipping the button, to check that the server refuses it
        // and the money stays at 450.
        main.freeMoneyClick(Const.ACTION.GET_FREE_MONEY_DAY);
        Play.waitFor(() => Play.shows("alertDialog"));
        Assert.Equal("Бонус ещё не готов", Play.text("alertDialogCaption"));
        Assert.Equal(450, main.userVO.money);
    }

    private static string pressAndRead(string name)
    {
        // Swaps Console.Out to capture what Debug.Log prints, which includes the URL passed to
        // OpenURL.
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        Assert.True(Scene.press(name));
        Console.SetOut(console);
        return output.ToString();
    }

    [Fact]
    public void theWinDialogRatesOnceThenSharesTheScore()
    {
        Main main = Play.start();
        Storage.isRate = false;
        Peer peer = new Peer();
        Play.startMultiplayer(peer);
        peer.send("{\"do\":8}");
        Play.waitFor(() => Play.shows("winDialog"));
        Assert.Equal("Поставить 5 баллов =)", Play.text("winDialogBtnRateAndTellFriendsCaption"));
        Assert.Contains("OpenURL https://play.google.com/store/apps/details", pressAndRead("rateAndTellFriends"));
        Storage.isRate = false;
        // Clearing the flag and loading it again shows that the first press both rated and stored
        // the fact.
        Storage.load();
        Assert.True(Storage.isRate);
        // Once rated, the same button shares the score instead of opening the store.
        Assert.Contains("comment=100:0", pressAndRead("rateAndTellFriends"));
    }

    [Fact]
    public void theVKUserReachesTheServerAndAnOfferPaysOnceDone()
    {
        Main main = Play.start();
        Assert.True(Scene.press("offer"));
        Play.waitFor(() => Play.shows("alertDialog"));
        Assert.Equal("Задание ещё не выполнено", Play.text("alertDialogCaption"));
        Assert.True(Scene.press("alertOk"));
        // Only after the offer is marked complete does the next press pay, taking 400 to 600.
        Play.server.completeOffer(main.userVO.id);
        Assert.True(Scene.press("offer"));
        Play.waitFor(() => Play.text("moneyText") == "600");

        main.vkLogin(4242, "Иван", "Петров");
        Assert.True(Scene.press("multiplayer"));
        Play.waitFor(() => Play.shows("waitOpponentDialog"));
        Peer peer = new Peer();
        // The peer's empty grid is still accepted. The name the peer gets back is the first and
        // last name given to vkLogin.
        peer.send("{\"do\":1,\"grid\":\"\"}");
        Assert.Equal("Иван Петров", peer.read(1).GetProperty("opponentName").GetString());
        Play.waitFor(() => main.game.isPlaying);
        peer.send("{\"do\":8}");
        Play.waitFor(() => Play.shows("winDialog"));
    }

    [Fact]
    public void theSettingsAndTheProfileLastFromOneStartToTheNext()
    {
        Play.start();
        Assert.True(Scene.press("shop"));
        Assert.True(Scene.press("buyGrenade"));
        Play.waitFor(() => Play.text("moneyText") == "300");
        Storage.isRate = true;
        Storage.save();
        // Saved as true, then cleared in memory, so a true after the rebuild can only come from
        // storage.
        Storage.isRate = false;
        Play.server.stop();
        try
        {
            Main main = Scene.build();
            // With no server, the rebuilt game still shows the stored money, next to the
            // connection alert.
            Play.waitFor(() => Play.shows("alertDialog") && Play.text("moneyText") == "300");
            Assert.True(Storage.isRate);
            Assert.Equal(4, main.userVO.itemGrenade);
        }
        finally
        {
            Play.server.start();
        }
    }

    [Fact]
    public void dialogsCloseNewestFirstAndTheGameWaitsWhileOneShows()
    {
        Main main = Play.start();
        Assert.True(Scene.press("rating"));
        Assert.True(Scene.press("buyMoney"));
        Dialogs.instance.alert("!");
        Assert.True(Scene.press("alertOk"));
        Assert.True(Scene.press("buyMoney600"));
        Play.waitFor(() => Play.shows("needMoreMoneyDialog"));
        Assert.True(Scene.press("needMoreMoneyBuy"));
        Assert.True(Scene.press("buyMoneyClose"));
        // Closing the newest dialog uncovers the one beneath it, down to the rating dialog opened
        // first.
        Assert.True(Play.shows("needMoreMoneyDialog"));
        Assert.True(Scene.press("needMoreMoneyClose"));
        Assert.False(Play.shows("buyMoneyDialog"));
        Assert.True(Play.shows("ratingDialog"));
        Assert.True(Scene.press("ratingClose"));
        Assert.False(Play.shows("ratingDialog"));

        Assert.True(Scene.press("single"));
        Assert.True(Scene.press("exit"));
        Bomb bomb = main.grid.findRandomOneColorBombs()[0];
        Scene.tap(bomb.xIndex, bomb.yIndex);
        // With the exit dialog open, the tap does nothing, and a 10 s wait neither passes the turn
        // nor moves the counter off 7.
        Scene.wait(10);
        Assert.True(main.game.isPlayerStep);
        Assert.Equal("100%", Play.text("enemyPercent"));
        Assert.Equal("7", Play.text("stepCount"));
        Assert.True(Scene.press("exitCancel"));
        Scene.wait(1.1f);
        // After cancelling, the counter runs again.
        Assert.NotEqual("7", Play.text("stepCount"));
    }
}
