/*
 * Decodes server messages: createByMessage parses the JSON, reads the integer "do" field, builds
 * the matching subclass through createByDoId, then calls its virtual onReciveJSONParams to fill
 * the subclass fields. Every subclass override also calls setStatusFromJSON, so status is set on
 * any successfully decoded message.
 */
using UnityEngine;
using System;

public class ReciveVO
{
	/// <summary>
	/// Negative message ids that createByDoId maps to subclasses; each subclass passes its own id
	/// to the base constructor.
	/// </summary>
	public const int START_GAME = -1;
	public const int OPPONENT_STEP = -2;
	public const int USER_WIN = -3;
	public const int STEP_TIMEOUT = -4;

	public int doId;
    public int status;

	public ReciveVO(int doId)
	{
		this.doId = doId;
	}

    protected virtual void onReciveJSONParams(JSONObject json)
    {
        //do process json
    }

    protected void setStatusFromJSON(JSONObject json)
    {
        status = Utils.getJsonInt(json, "status");
    }

	/// <summary>
	/// Returns null in two cases: an unknown "do" id (logged) or any exception thrown while parsing
	/// or filling fields (logged with its text).
	/// </summary>
	public static ReciveVO createByMessage(string message)
	{
		try
		{
			JSONObject json = new JSONObject (message);
			int doId = Utils.getJsonInt (json, "do");
			ReciveVO result = ReciveVO.createByDoId (doId);
			if (result != null)
            {
				result.onReciveJSONParams (json);
			}
		    else
            {
                UnityEngine.Debug.Log("ReciveVO.createByMessage=null");
            }
			return result;
		}
		catch (Exception e)
		{
            UnityEngine.Debug.Log(e.ToString());
			return null;
		}
	}

	/// <summary>
	/// Reads only the "do" id, returning -1 if parsing throws.
	/// </summary>
	public static int getDoID (string message)
	{
        try
        {
            JSONObject json = new JSONObject(message);
            return Utils.getJsonInt(json, "do");
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            return -1;
        }
	}

	/// <summary>
	/// Any id outside the four constants yields null rather than throwing.
	/// </summary>
	public static ReciveVO createByDoId(int doId)
	{
		switch (doId)
		{
		case START_GAME: return new ReciveStartGameVO();
		case STEP_TIMEOUT: return new ReciveStepTimeoutVO();
		case OPPONENT_STEP: return new ReciveOpponentStepVO();
		case USER_WIN: return new ReciveWinVO();
		default: return null;
		}
	}

	protected int getJsonInt (JSONObject json, string aField)
	{
		return Utils.getJsonInt(json, aField);
	}

	/// <summary>
	/// True only when the field equals exactly 1; every other value, including 2, gives false.
	/// </summary>
	protected bool getJsonBoolFromInt (JSONObject json, string aField)
	{
		return Utils.getJsonInt(json, aField) == 1;
	}

	protected string getJsonStr (JSONObject json, string aField)
	{
		return Utils.getJSONString(json, aField);
	}
}
