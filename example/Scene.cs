// The example host's scene: Unity would load these objects from the game's scene, here they are
// built in code, with blank placeholder art. Each object is named like the field that binds it,
// and a button calls what it names. The tests build the scene with the same code.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's objects in code and then drives them as a player would. build creates every
/// object, wires each component field, and points each button's onClick at a method of Main,
/// Dialogs or Game. The input helpers press, tap and drag find objects by name or through the
/// static main field, so build must run before any of them. Each helper then advances the player
/// loop with frame, which uses either real elapsed time or a fixed step depending on realTime. look
/// reads the resulting state back as lines of text.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Set by build and read by tap, drag, look and the buy buttons' lambdas, so none of these work
    /// before build.
    /// </summary>
    public static Main main;
    public static bool realTime;
    /// <summary>
    /// Start of the previous real-time frame, which frame measures the next delta from; it is set
    /// when the class is first used, so the first delta also covers any time spent before that
    /// frame.
    /// </summary>
    private static DateTime lastFrame = DateTime.Now;
    /// <summary>
    /// look reports a dialog as open only if it is listed here and GameObject.Find returns it by
    /// this name.
    /// </summary>
    private static readonly string[] dialogNames = { "exitDialog", "winDialog", "loseDialog", "alertDialog", "waitOpponentDialog", "buyMoneyDialog", "shopDialog", "ratingDialog", "needMoreMoneyDialog" };

    public static Main build()
    {
        PlayerLoop.reset();
        GameObject mainObject = new GameObject("main");
        // Main.Start fetches GoogleAnalyticsV3 with GetComponent on its own object, so that
        // component has to sit on this same object.
        mainObject.AddComponent<Invoker>();
        mainObject.AddComponent<Timer>();
        Dialogs dialogs = mainObject.AddComponent<Dialogs>();
        mainObject.AddComponent<CameraController>();
        mainObject.AddComponent<GoogleAnalyticsV3>();
        main = mainObject.AddComponent<Main>();

        GameObject start = new GameObject("startPanel");
        // The chained assignment binds the same component to Main's field and to the local used
        // for the fields below.
        StartPanel startPanel = main.startPanel = start.AddComponent<StartPanel>();
        startPanel.moneyText = text(start, "moneyText");
        startPanel.ratingText = text(start, "ratingText");
        startPanel.countPlayersOnline = text(start, "countPlayersOnline");
        button(start, "single", main.startGame);
        button(start, "multiplayer", main.startMultiplayerGameClick);
        button(start, "shop", main.shopClick);
        button(start, "rating", dialogs.showRatingDialog);
        button(start, "buyMoney", dialogs.showBuyMoneyDialog);
        startPanel.dayIncMoneyGroup = child(start, "dayIncMoneyGroup");
        startPanel.freeMoneyDayText = text(startPanel.dayIncMoneyGroup, "freeMoneyDayText");
        // Both bonus buttons call freeMoneyClick, and each lambda fixes the Const.ACTION value
        // that tells the day bonus from the regular one.
        startPanel.freeMoneyDayButton = button(startPanel.dayIncMoneyGroup, "freeMoneyDayButton", () => main.freeMoneyClick(Const.ACTION.GET_FREE_MONEY_DAY));
        startPanel.regularIncMoneyGroup = child(start, "regularIncMoneyGroup");
        startPanel.freeMoneyRegularText = text(startPanel.regularIncMoneyGroup, "freeMoneyRegularText");
        startPanel.freeMoneyRegularButton = button(startPanel.regularIncMoneyGroup, "freeMoneyRegularButton", () => main.freeMoneyClick(Const.ACTION.GET_FREE_MONEY_REGULAR));
        startPanel.adIncMoneyGroup = child(start, "adIncMoneyGroup");
        button(startPanel.adIncMoneyGroup, "offer", main.checkOfferClick);

        GameObject gameScreen = new GameObject("game");
        Game game = main.game = gameScreen.AddComponent<Game>();
        TopPanel topPanel = main.topPanel = gameScreen.AddComponent<TopPanel>();
        // Because grid is a child of the game object, hiding the game screen also hides the board,
        // which look detects through activeInHierarchy.
        Grid grid = main.grid = child(gameScreen, "grid").AddComponent<Grid>();
        grid.bombPrefab = prefab("bomb").transform;
        // The prefab needs a BoxCollider2D because Grid.boomBombs disables that component on each
        // blasted bomb, and it needs a Bomb because createBomb reads that component from every
        // copy.
        grid.bombPrefab.gameObject.AddComponent<BoxCollider2D>();
        grid.bombPrefab.gameObject.AddComponent<Bomb>();
        grid.boomPrefab = prefab("boom").transform;
        // Five sprites named bomb0 to bomb4; Grid.init copies this array into Bomb.bombSprites.
        grid.bombSprites = Enumerable.Range(0, 5).Select(i => new Sprite { name = "bomb" + i }).ToArray();
        foreach (string name in new[] { "playerName", "enemyName", "playerPercent", "enemyPercent", "stepCount", "stepBy" })
            typeof(TopPanel).GetField(name).SetValue(topPanel, text(gameScreen, name));
        // Damage texts start disabled and carry a Damage component, which shows them on setValue
        // and hides them again one second later.
        topPanel.playerDamageText = damageText(gameScreen, "playerDamageText");
        topPanel.enemyDamageText = damageText(gameScreen, "enemyDamageText");
        topPanel.playerPercentSlider = child(gameScreen, "playerPercentSlider").AddComponent<Slider>();
        topPanel.enemyPercentSlider = child(gameScreen, "enemyPercentSlider").AddComponent<Slider>();
        game.hintBG = child(gameScreen, "hintBG").AddComponent<Image>();
        game.hintText = text(game.hintBG.gameObject, "hintText");
        game.grenadePrefab = prefab("grenade").transform;
        game.dinamitePrefab = prefab("dinamite").transform;
        game.lifePrefab = prefab("life").transform;
        game.shopItemButtons = new[] { button(gameScreen, "grenade", game.grenadeClick), button(gameScreen, "dinamite", game.dinamiteClick), button(gameScreen, "life", game.lifeClick) };
        for (int i = 0; i < 3; i++)
        {
            game.shopItemButtons[i].gameObject.AddComponent<BoxCollider2D>();
            // The three item buttons are spread out at x = 1, 4 and 7, y = 2, each with a
            // collider, so that drag can press on each one by its own position.
            game.shopItemButtons[i].transform.position = new Vector3(1 + 3 * i, 2, 0);
        }
        button(gameScreen, "exit", main.exitGameClick);
        game.banner = child(gameScreen, "banner");
        game.banner.AddComponent<AdMobPlugin>();
        game.centerPanel = child(gameScreen, "centerPanel");
        text(game.centerPanel, "saveMessage", "Сохранение...");

        dialogs.exitDialog = dialog("exitDialog");
        dialogs.exitDialogText = text(dialogs.exitDialog, "exitDialogText");
        dialogs.exitDialogExitText = text(dialogs.exitDialog, "exitDialogExitText");
        button(dialogs.exitDialog, "exitOk", dialogs.exitDialogOkClick);
        // Cancelling the exit dialog just closes it, with no further action.
        closeButton(dialogs.exitDialog, "exitCancel");
        dialogs.winDialog = dialog("winDialog");
        dialogs.winDialogCaption = text(dialogs.winDialog, "winDialogCaption", "Победа!");
        dialogs.winDialogMultiplayerCaption = text(dialogs.winDialog, "winDialogMultiplayerCaption", "в сетевой игре").gameObject;
        // The caption text is created as a child of the button it labels; the button itself is not
        // stored anywhere.
        dialogs.winDialogBtnRateAndTellFriendsCaption = text(button(dialogs.winDialog, "rateAndTellFriends", main.rateAndTellFriendsClick).gameObject, "winDialogBtnRateAndTellFriendsCaption");
        closeButton(dialogs.winDialog, "winOk");
        dialogs.loseDialog = dialog("loseDialog");
        dialogs.loseBtnTryAgain = button(dialogs.loseDialog, "tryAgain", dialogs.loseBtnTryAgainClick).gameObject;
        closeButton(dialogs.loseDialog, "loseOk");
        dialogs.alertDialog = dialog("alertDialog");
        dialogs.alertDialogCaption = text(dialogs.alertDialog, "alertDialogCaption");
        // closeButton returns its Button so that the caption text can be attached under it.
        dialogs.alertDialogButtonCaption = text(closeButton(dialogs.alertDialog, "alertOk").gameObject, "alertDialogButtonCaption");
        dialogs.waitOpponentDialog = dialog("waitOpponentDialog");
        dialogs.waitOpponentDialogText = text(dialogs.waitOpponentDialog, "waitOpponentDialogText");
        closeButton(dialogs.waitOpponentDialog, "waitCancel");
        dialogs.buyMoneyDialog = dialog("buyMoneyDialog");
        buyButton(dialogs.buyMoneyDialog, "buyMoney600", Const.BUY.MONEY_600);
        buyButton(dialogs.buyMoneyDialog, "buyMoney3000", Const.BUY.MONEY_3000);
        buyButton(dialogs.buyMoneyDialog, "buyMoney15000", Const.BUY.MONEY_15000);
        closeButton(dialogs.buyMoneyDialog, "buyMoneyClose");
        dialogs.shopDialog = dialog("shopDialog");
        buyButton(dialogs.shopDialog, "buyGrenade", Const.BUY.GRENADE);
        buyButton(dialogs.shopDialog, "buyDinamite", Const.BUY.DINAMITE);
        buyButton(dialogs.shopDialog, "buyIncLife", Const.BUY.INC_LIFE);
        closeButton(dialogs.shopDialog, "shopClose");
        dialogs.ratingDialog = dialog("ratingDialog");
        closeButton(dialogs.ratingDialog, "ratingClose");
        dialogs.needMoreMoneyDialog = dialog("needMoreMoneyDialog");
        button(dialogs.needMoreMoneyDialog, "needMoreMoneyBuy", dialogs.showBuyMoneyDialog);
        closeButton(dialogs.needMoreMoneyDialog, "needMoreMoneyClose");
        return main;
    }

    private static GameObject child(GameObject parent, string name)
    {
        GameObject result = new GameObject(name);
        result.transform.parent = parent.transform;
        return result;
    }

    private static GameObject prefab(string name)
    {
        GameObject result = new GameObject(name, true);
        result.AddComponent<SpriteRenderer>();
        return result;
    }

    /// <summary>
    /// Dialogs are root objects that start inactive, so press and look cannot find them until
    /// Dialogs activates them.
    /// </summary>
    private static GameObject dialog(string name)
    {
        GameObject result = new GameObject(name);
        result.SetActive(false);
        return result;
    }

    /// <summary>
    /// look skips empty texts, so a text left at the default empty value only shows up in look once
    /// the game sets it.
    /// </summary>
    private static Text text(GameObject parent, string name, string value = "")
    {
        Text result = child(parent, name).AddComponent<Text>();
        result.text = value;
        return result;
    }

    private static Text damageText(GameObject parent, string name)
    {
        Text result = text(parent, name);
        result.enabled = false;
        result.gameObject.AddComponent<Damage>();
        return result;
    }

    private static Button button(GameObject parent, string name, Action onClick)
    {
        Button result = child(parent, name).AddComponent<Button>();
        // onClick is a plain Action here; press invokes it directly, without going through any
        // event system.
        result.onClick = onClick;
        return result;
    }

    private static void buyButton(GameObject parent, string name, int type)
    {
        // Each button captures its own type, so every buy button sends its own Const.BUY value to
        // buyClick.
        button(parent, name, () => main.buyClick(type));
    }

    private static Button closeButton(GameObject parent, string name)
    {
        // Dialogs.instance is looked up when the button is clicked, not at build time, and the
        // call closes whichever dialog is current at that moment, not necessarily the one this
        // button belongs to.
        return button(parent, name, () => Dialogs.instance.closeCurrentDialog());
    }

    /// <summary>One frame: in real time for the host, 20 ms of a simulated clock for the tests.</summary>
    public static void frame()
    {
        if (!realTime)
        {
            // In test mode every frame advances exactly 0.02 s with no sleep, so a run does not
            // depend on the speed of the machine.
            PlayerLoop.frame(0.02f);
            return;
        }
        // The sleep keeps the real-time loop from spinning; the delta is still measured from the
        // clock, so it includes the sleep plus the frame's own work.
        Thread.Sleep(15);
        DateTime now = DateTime.Now;
        PlayerLoop.frame((float)(now - lastFrame).TotalSeconds);
        lastFrame = now;
    }

    public static void wait(float seconds)
    {
        // The loop only ends once the frames move Time.time past end; with the 0.02 s test step,
        // wait(1) runs about 50 frames.
        float end = Time.time + seconds;
        while (Time.time < end)
            frame();
    }

    /// <summary>Presses the active, interactable button of that name; false when there is none.</summary>
    public static bool press(string name)
    {
        GameObject found = GameObject.Find(name);
        Button button = found == null ? null : found.GetComponent<Button>();
        if (button == null || !button.interactable)
            return false;
        // The click runs at once, with no frame in between; its effects over time appear on the
        // frames the caller runs next.
        button.onClick();
        return true;
    }

    public static void tap(int x, int y)
    {
        // The press and the release are separated by a frame, so the game sees the touch go down
        // and come up on different frames. getBomb throws for a cell outside the board, and also
        // when no board has been made yet.
        Input.press(main.grid.getBomb(x, y).transform.position);
        frame();
        Input.release();
        frame();
    }

    /// <summary>Presses on the object, moves over the bomb for a few frames and releases there.</summary>
    public static void drag(string name, int x, int y)
    {
        // A name with no active object makes Find return null, and the next call throws; Program
        // prints the message of that error.
        Input.press(GameObject.Find(name).transform.position);
        frame();
        // The pointer jumps straight onto the target bomb and is held there for five frames before
        // the release.
        Input.mousePosition = main.grid.getBomb(x, y).transform.position;
        for (int i = 0; i < 5; i++)
            frame();
        Input.release();
        frame();
    }

    /// <summary>Each visible text, each open dialog and the board, one colour digit a bomb.</summary>
    public static string look()
    {
        StringBuilder screen = new StringBuilder();
        // Only enabled texts with some content are listed, one per line as "name: text".
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && t.text != ""))
            screen.AppendLine(text.name + ": " + text.text);
        foreach (string name in dialogNames.Where(n => GameObject.Find(n) != null))
            screen.AppendLine("dialog: " + name);
        if (main.grid.gameObject.activeInHierarchy)
        {
            screen.AppendLine("board:");
            for (int y = 0; y < main.grid.getRowCount(); y++)
                screen.AppendLine(string.Concat(Enumerable.Range(0, main.grid.getCollCount()).Select(x => main.grid.getBomb(x, y).colorIndex)));
        }
        return screen.ToString();
    }
}
