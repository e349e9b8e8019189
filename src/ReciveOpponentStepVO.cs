/*
 * Server message for the opponent's move, carrying the parsed step plus both players' current
 * percentages.
 */
using UnityEngine;

public class ReciveOpponentStepVO : ReciveVO
{
	public StepVO stepVO;
    public int percent;
    public int opponentPercent;

	public ReciveOpponentStepVO() : base(ReciveVO.OPPONENT_STEP)
	{
		
	}

    /// <summary>
    /// The three step fields go through StepVO.create, which throws on an unknown type;
    /// ReciveVO.createByMessage catches that and returns null.
    /// </summary>
    protected override void onReciveJSONParams(JSONObject json)
    {
        int type = Utils.getJsonInt(json, "type");
        string boomXY = json.GetField("boomXY").str;
        string newBombsColorIndex = json.GetField("newBombsColorIndex").str;
        stepVO = StepVO.create(type, boomXY, newBombsColorIndex);

        // The status field is read the same way by every concrete message type.
        setStatusFromJSON(json);

        percent = Utils.getJsonInt(json, "percent");
        opponentPercent = Utils.getJsonInt(json, "opponentPercent");
    }
}
