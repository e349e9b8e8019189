/*
 * Server message that starts a game, carrying the starting grid as a digit string and as an int
 * array, plus opponent details.
 */
using UnityEngine;

public class ReciveStartGameVO : ReciveVO
{
	public string gridStr;
	public int[] grid;
    public int opponentWin;
    public string opponentName = string.Empty;

	public ReciveStartGameVO() : base(ReciveVO.START_GAME)
	{
		
	}

	/// <summary>
	/// Each character must be a single digit: "0212" becomes [0,2,1,2], an empty string gives an
	/// empty array, and any non-digit makes int.Parse throw.
	/// </summary>
	public static int[] getGridFromStr (string gridStr)
	{
		int[] grid = new int[gridStr.Length];
		for (int i = 0; i < grid.Length; i++)
		{
			grid[i] = int.Parse("" + gridStr[i]);
		}
		return grid;
	}

    protected override void onReciveJSONParams(JSONObject json)
    {
        // Both the raw string and the parsed array are kept.
        gridStr = json.GetField("grid").str;
        grid = getGridFromStr(gridStr);
        opponentWin = getJsonInt(json, "opponentWin");
        opponentName = getJsonStr(json, "opponentName");
        
        setStatusFromJSON(json);
    }
}
