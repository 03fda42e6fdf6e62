/*
 * Holds one player's profile as listed by GetShareRidePlayersRequest, including a nested
 * PlayerScore with ranking data.
 */
using System;

[Serializable]
public class PlayerInfo {
	public string email;
	public string nickname;
	public int gender;
	public string title;
	public int iconId;
	public string iconUrl;
	public int nationalityId;
	public int rankId;
	public int id;
	public int shareRideId;
	public int playerId;
	/// <summary>
	/// Newtonsoft parses the JSON date text into this DateTime.
	/// </summary>
	public System.DateTime registerAt;
	public bool isCanceled;
	public int time;
	public string introduction;
    public PlayerScore rankPlayer;
}
