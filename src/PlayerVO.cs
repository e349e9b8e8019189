/*
 * Plain holder pairing a player's user name with a life percentage.
 */
using UnityEngine;

public class PlayerVO : Object
{
	public string userName;
	public int livePercent;

	public PlayerVO (string userName, int livePercent)
	{
		this.userName = userName;
		this.livePercent = livePercent;
	}
}
