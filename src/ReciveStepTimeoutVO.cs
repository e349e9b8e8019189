/*
 * Server message sent when a step times out; it carries only the grid string and the status.
 */
using UnityEngine;

public class ReciveStepTimeoutVO : ReciveVO
{
	public string gridStr;

	public ReciveStepTimeoutVO() : base(ReciveVO.STEP_TIMEOUT)
	{
		
	}

    protected override void onReciveJSONParams(JSONObject json)
    {
        gridStr = Utils.getJSONString(json, "grid");

        setStatusFromJSON(json);
    }
}
