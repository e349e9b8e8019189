/*
 * Server message announcing the result; it carries nothing beyond the status field.
 */
using UnityEngine;

public class ReciveWinVO : ReciveVO
{
	public ReciveWinVO() : base(ReciveVO.USER_WIN)
	{

	}

    protected override void onReciveJSONParams(JSONObject json)
    {
        setStatusFromJSON(json);
    }
}
