/*
 * Checks single-player play and the Grid rules on an 8-by-10 board of 80 cells stored row by row,
 * so cell (x,y) is index y*8+x. Time moves forward only through Scene.wait and Scene.frame. The
 * grid tests load a fixed layout, so a blast and its refill can be traced cell by cell and
 * replayed.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class SingleGameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts its own game.
    /// </summary>
    private Main main = Play.start();

    [Fact]
    public void blastTakesItsSizeOffTheEnemyAndTheAIAnswersUntilTheEnd()
    {
        Assert.True(Scene.press("single"));
        List<Bomb> group = main.grid.findRandomOneColorBombs();
        Scene.tap(group[0].xIndex, group[0].yIndex);
        // 1.7 s in, only the enemy share has dropped. The next 2 s let the AI answer and lower the
        // player's share.
        Scene.wait(1.7f);
        Assert.Equal(100 - group.Count + "%", Play.text("enemyPercent"));
        Assert.Equal("100%", Play.text("playerPercent"));
        Scene.wait(2);
        Assert.NotEqual("100%", Play.text("playerPercent"));
        // At most 600 rounds of 0.5 s (300 s of game time), tapping only when it is the player's
        // turn and clicks are allowed.
        for (int i = 0; i < 600 && !Play.shows("winDialog") && !Play.shows("loseDialog"); i++)
        {
            group = main.grid.findRandomOneColorBombs();
            if (main.game.isPlayerStep && main.game.canClick) Scene.tap(group[0].xIndex, group[0].yIndex);
            Scene.wait(0.5f);
        }
        Assert.True(Scene.press("winOk") || Scene.press("loseOk"));
        Assert.True(Play.shows("startPanel"));
        Assert.False(Play.shows("game"));
    }

    [Fact]
    public void aHintNearTheEndThenTimeoutPassesTheTurnAndTryAgainAtOnceRunsOneCountdown()
    {
        Assert.True(Scene.press("single"));
        // No tap is made: the hint appears by 5.5 s, and by 7.5 s the turn has passed to the
        // enemy.
        Scene.wait(5.5f);
        Assert.Equal("нажмите на бомбочки", Play.text("hintText"));
        Scene.wait(2);
        Assert.False(main.game.isPlayerStep);
        Assert.Equal("противник:", Play.text("stepBy"));
        for (int i = 0; i < 50000 && !Play.shows("loseDialog"); i++)
            Scene.frame();
        Assert.True(Scene.press("tryAgain"));
        Scene.wait(3.5f);
        // 3.5 s after a restart, the counter reads 4, which a second countdown running alongside
        // would not give.
        Assert.Equal("4", Play.text("stepCount"));
        Assert.Equal("100%", Play.text("playerPercent"));
    }

    private static int[] layout()
    {
        // No two neighbours share a colour, but for the group of 4 at (2,3), (3,3) and (3,4).
        int[] cells = Enumerable.Range(0, 80).Select(i => (i % 8 + 2 * (i / 8)) % 4).ToArray();
        // The formula gives 0..3, with horizontal neighbours differing by 1 and vertical by 2 (mod
        // 4); for example, (3,2) is (3 + 2*2) % 4 = 3. Colour 4 therefore appears only in the
        // three cells set here.
        cells[3 * 8 + 2] = cells[3 * 8 + 3] = cells[4 * 8 + 3] = 4;
        return cells;
    }

    [Fact]
    public void groupBlastsRefillsAndReplaysToTheSameBoardWhileASingleBombDoesNothing()
    {
        Grid grid = main.grid;
        // A board of 79 cells is refused.
        Assert.False(grid.loadFromArray(new int[79]));
        Assert.True(grid.loadFromArray(layout()));
        List<int> added;
        // A lone bomb does not blast, adds nothing and leaves the board as it was.
        Assert.False(grid.bombBoom(grid.getBomb(0, 0), out added));
        Assert.Empty(added);
        Assert.Equal(layout(), grid.saveToArray());

        int[] before = grid.saveToArray();
        Bomb falling = grid.getBomb(3, 2);
        Assert.True(grid.bombBoom(grid.getBomb(3, 3), out added));
        Assert.True(grid.isBoomAnimating);
        Assert.Equal(3, added.Count);
        // New bombs fill from the top of each column: one at (2,0) for column 2, and two at (3,0)
        // and (3,1) for column 3, which lost two bombs.
        Assert.Equal(new[] { grid.getBomb(2, 0).colorIndex, grid.getBomb(3, 0).colorIndex, grid.getBomb(3, 1).colorIndex }, added);
        Assert.Equal(before[2 * 8 + 2], grid.getBomb(2, 3).colorIndex);
        // The bomb at (3,2) drops two rows to (3,4), and its transform y becomes -4, the negated
        // row. The cell (2,4), below the blast, stays as it was.
        Assert.Same(falling, grid.getBomb(3, 4));
        Assert.Equal(before[0 * 8 + 3], grid.getBomb(3, 2).colorIndex);
        Assert.Equal(before[4 * 8 + 2], grid.getBomb(2, 4).colorIndex);
        Assert.Equal(4, falling.yIndex);
        Assert.Equal(-4, falling.transform.position.y);
        int[] after = grid.saveToArray();

        grid.loadFromArray(layout());
        List<int> replayed;
        // Passing the colours from the first blast reproduces both the refill and the final board.
        grid.bombBoom(grid.getBomb(3, 3), out replayed, added);
        Assert.Equal(added, replayed);
        Assert.Equal(after, grid.saveToArray());
    }

    [Theory]
    [InlineData(0, 0, 1, 1)]
    [InlineData(7, 0, 6, 1)]
    [InlineData(0, 9, 1, 8)]
    [InlineData(7, 9, 6, 8)]
    [InlineData(0, 5, 1, 5)]
    [InlineData(4, 0, 4, 1)]
    [InlineData(7, 4, 6, 4)]
    [InlineData(3, 9, 3, 8)]
    [InlineData(3, 4, 3, 4)]
    public void shopItemsAtEdgesAndCornersStepInside(int x, int y, int centreX, int centreY)
    {
        main.startGame();
        Bomb bomb = main.grid.getBomb(x, y);
        var grenade = bomb.getShopItemBoomBomb(1).Select(b => (b.xIndex, b.yIndex)).ToList();
        var dinamite = bomb.getShopItemBoomBomb(2).Select(b => (b.xIndex, b.yIndex)).ToList();
        // Grenade cells come in a fixed order: centre, left, right, up, down. Dinamite covers the
        // nine distinct cells of the 3×3 square.
        Assert.Equal(new[] { (centreX, centreY), (centreX - 1, centreY), (centreX + 1, centreY), (centreX, centreY - 1), (centreX, centreY + 1) }, grenade);
        Assert.Equal(9, dinamite.Distinct().Count());
        Assert.All(dinamite, c => Assert.True(System.Math.Abs(c.xIndex - centreX) <= 1 && System.Math.Abs(c.yIndex - centreY) <= 1));
    }
}
