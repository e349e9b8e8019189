/*
 * Keeps the rate flag and a local copy of the user's money, items and win count in PlayerPrefs,
 * under keys prefixed "SETTINGS." and "UserVO.". load and save handle the flag, while
 * loadUserFromStorage and saveUserToStorage move the user fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class Storage {

	private static string USER_VO_NAME = "UserVO.";

	private static string STORAGE_MONEY = USER_VO_NAME + "STORAGE_MONEY";

	private static string STORAGE_ITEM_GRENADE = USER_VO_NAME + "STORAGE_ITEM_GRENADE";
	
	private static string STORAGE_ITEM_DINAMITE = USER_VO_NAME + "STORAGE_ITEM_DINAMITE";
	
	private static string STORAGE_ITEM_INC_LIFE = USER_VO_NAME + "STORAGE_ITEM_INC_LIFE";

	private static string STORAGE_MULT_WIN = USER_VO_NAME + "STORAGE_MULT_WIN";
	
	private static string SETTINGS = "SETTINGS.";
	
	private static string SETTINGS_IS_RATE = SETTINGS + "IS_RATE";

	public static bool isRate = false;

	public static void load()
	{
		// The flag is stored as 1 or 0, and any value other than 1 reads as false.
		isRate = (PlayerPrefs.GetInt(SETTINGS_IS_RATE, 0) == 1);
	}
	
	public static void save()
	{
		PlayerPrefs.SetInt(SETTINGS_IS_RATE, isRate ? 1 : 0);
	}

	public static void loadUserFromStorage( UserVO userVO)
	{
		
		// With nothing saved, money starts at 400, each item at 3 and multWin at 0. change is
		// called after all fields are loaded.
		userVO.money = PlayerPrefs.GetInt(STORAGE_MONEY, 400);
		
		userVO.itemGrenade = PlayerPrefs.GetInt(STORAGE_ITEM_GRENADE, 3);

		userVO.itemDinamite = PlayerPrefs.GetInt(STORAGE_ITEM_DINAMITE, 3);

		userVO.itemIncLife = PlayerPrefs.GetInt(STORAGE_ITEM_INC_LIFE, 3);

		userVO.multWin = PlayerPrefs.GetInt(STORAGE_MULT_WIN, 0);
		
		userVO.change();

	}

	public static void saveUserToStorage( UserVO userVO)
	{

		PlayerPrefs.SetInt(STORAGE_MONEY, userVO.money);
		
		PlayerPrefs.SetInt(STORAGE_ITEM_GRENADE, userVO.itemGrenade);
		
		PlayerPrefs.SetInt(STORAGE_ITEM_DINAMITE, userVO.itemDinamite);
		
		PlayerPrefs.SetInt(STORAGE_ITEM_INC_LIFE, userVO.itemIncLife);
		
		PlayerPrefs.SetInt(STORAGE_MULT_WIN, userVO.multWin);

		Debug.Log("saveUserToStorage");
	}
}
