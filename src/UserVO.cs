/*
 * Holds the player's profile, counters and inventory, with persistence delegated to Storage and
 * change notifications dispatched through Invoker. change queues doChangeInMainThread, so onChange
 * subscribers run later during Invoker's FixedUpdate on the main thread rather than on the calling
 * thread.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserVO
{
    public string deviceId;
    public int id;
    public int money;
	public int singleWin;
    public int singleGame;
    public int multWin;
    public int multGame;
    public int gameId;
    public int status;

    public int itemGrenade;
    public int itemDinamite;
    public int itemIncLife;
    public int countPlayersOnline;

    /// <summary>
    /// Default waits for free money: 86400 seconds is one day, 3600 seconds is one hour.
    /// </summary>
    public int freeMoneyDaySeconds = 86400;
    public int freeMoneyRegularSeconds = 3600;
    public int vkUID;

    public delegate void OnChange(UserVO userVO);
    public static OnChange onChange;

    /// <summary>
    /// Player states kept in the status field; these are static fields, not constants.
    /// </summary>
    public static int STATUS_NONE = 0;
    public static int STATUS_WAIT_NEW_GAME = 1;
    public static int STATUS_IN_GAME_GO = 2;
    public static int STATUS_IN_GAME_WAIT = 3;
    public static int STATUS_WIN = 4;
    public static int STATUS_LOSE = 5;

    public void change()
    {
        // Invoker.instance must already exist, which requires the Invoker component to have been
        // created.
        Invoker.instance.Add(doChangeInMainThread);
    }

    void doChangeInMainThread()
    {
        onChange(this);
    }

    public void loadFromStorage()
    {
        Storage.loadUserFromStorage(this);
    }

    public void saveToStorage()
    {
        Storage.saveUserToStorage(this);
    }

    /// <summary>
    /// Shared by all instances and filled by the constructor, so getRating returns an empty string
    /// until at least one UserVO has been constructed; later constructions rewrite the same keys.
    /// </summary>
    static Dictionary<int, string> ratings = new Dictionary<int, string>();

    public UserVO()
    {
        ratings[750] = "Победитель";
        ratings[500] = "Разгромитель";
        ratings[250] = "Взрывоспец";
        ratings[100] = "взрывач";
        ratings[50] = "взрывер";
        ratings[25] = "бомбардир";
        ratings[10] = "бомбитель";
        ratings[3] = "бомбуньер";
        ratings[0] = "первобум";
    }

    /// <summary>
    /// Picks the title of the largest threshold not above winCount, independent of dictionary
    /// order: 60 wins selects key 50, 3 wins selects key 3, and a negative count matches nothing
    /// and returns an empty string.
    /// </summary>
    public static string getRating(int winCount)
    {
        string result = string.Empty;

        int selectedValue = -1;
        foreach (KeyValuePair<int, string> pair in ratings)
        {
            if (selectedValue < pair.Key && pair.Key <= winCount)
            {
                result = pair.Value;
                selectedValue = pair.Key;
            }
        }

        return result;
    }
}
