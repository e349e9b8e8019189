/*
 * Describes one move as both wire strings and parsed values: the constructor derives the strings
 * from parsed values, while create parses the strings received from the server. Positions are
 * encoded as concatenated digit pairs and color indexes as concatenated digits.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StepVO
{
    /// <summary>
    /// Move kinds; create accepts only these four and throws on anything else.
    /// </summary>
    public const int TYPE_BOOM = 0;
    public const int TYPE_GRENADE = 1;
    public const int TYPE_DINAMITE = 2;
    public const int TYPE_INC_LIFE = 3;

    public int type;
    public string boomXY;
    public string newBombsColorIndexStr;
    public string gridStr;

    public int bombX;
    public int bombY;
    public List<int> newBombsColorIndex;
    public List<IntVector2> boomBombsXY;
    public int[] grid;

    /// <summary>
    /// Builds the string forms from the inputs: bomb (0,2) gives boomXY "02", and colors [0,2,1]
    /// give "021". newBombsColorIndex must not be null because its Count is read. A null grid
    /// leaves gridStr empty and grid unset.
    /// </summary>
    public StepVO(int type, int bombX, int bombY, List<int> newBombsColorIndex, int[] grid)
    {
        this.type = type;

        this.bombX = bombX;
        this.bombY = bombY;
        this.newBombsColorIndex = newBombsColorIndex;

        boomXY = getStrBombPos(bombX, bombY);
        newBombsColorIndexStr = string.Empty;
        for (int i = 0; i < newBombsColorIndex.Count; i++)
        {
            newBombsColorIndexStr += newBombsColorIndex[i];
        }

        gridStr = string.Empty;
        if (grid != null)
        {
            this.grid = grid;
            gridStr = Utils.intArrayToStr(grid);
        }
    }

    //{"type":0, "boomXY":"02", "newBombsColorIndex":"0212201"}
    public static StepVO create(int aType, string bombXY, string newBombsColorIndex)
    {
        int type = aType;
        List<int> newBombsColorIndexList = Utils.strToListInt(newBombsColorIndex);
        // A plain boom reads one position from the first two characters: "02" gives x 0, y 2.
        if (type == TYPE_BOOM)
        {
            int bombX = Utils.strToInt(bombXY[0].ToString());
            int bombY = Utils.strToInt(bombXY[1].ToString());
            return new StepVO(type, bombX, bombY, newBombsColorIndexList, null);
        }
        else if (type == TYPE_GRENADE || type == TYPE_DINAMITE)
        {
            StepVO result = new StepVO(type, 0, 0, newBombsColorIndexList, null);
            result.boomBombsXY = new List<IntVector2>();
            for (int i = 0; i < bombXY.Length; i+=2)
            {
                int bombX = Utils.strToInt(bombXY[i].ToString());
                int bombY = Utils.strToInt(bombXY[i + 1].ToString());
                result.boomBombsXY.Add(new IntVector2(bombX, bombY));
            }
            return result;
        }
        else if (type == TYPE_INC_LIFE)
        {
            return new StepVO(type, 0, 0, newBombsColorIndexList, null);
        }
        else
        {
            throw new Exception("Unknown step type" + type);
        }
    }

    /// <summary>
    /// The round trip with create holds only for single-digit coordinates; (12,3) yields "123",
    /// which create would split differently.
    /// </summary>
    public static string getStrBombPos(int bombX, int bombY)
    {
        return bombX.ToString() + bombY.ToString();
    }

    /// <summary>
    /// Concatenates the positions in list order; an empty list gives an empty string.
    /// </summary>
    public static string getStrBombsPos(List<Bomb> bombs)
    {
        string result = string.Empty;
        foreach (Bomb bomb in bombs)
        {
            result += getStrBombPos(bomb.xIndex, bomb.yIndex);
        }
        return result;
    }
}
