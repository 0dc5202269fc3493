/*
 * A serializable container for save state: two hash tables, the active ship, UFO and rocket skins,
 * completion and star counters, a Steam user id and a version string. The constructor assigns each
 * argument to its field, so both tables are shared with the caller rather than copied.
 */
using UnityEngine;
using System.Collections;
using System;
using Steamworks;

[Serializable]
public class SaveData {
	public Hashtable comHashTable = new Hashtable();
	/// <summary>
	/// SongButtonOfficial looks this up by level.hash and casts the value to int points.
	/// </summary>
	public Hashtable ofiHashTable = new Hashtable();

	public SkinName activeSkinShip = SkinName.Classic;
	public SkinName activeSkinUfo = SkinName.Classic;
	public SkinName activeSkinRocket = SkinName.Classic;

	public int clearedTotal;
	public int clearedEasy;
	public int clearedMedium;
	public int clearedHard;
	/// <summary>
	/// Compared with each official button's starsToUnlock to decide whether it is unlocked.
	/// </summary>
	public int stars;
	public int perfects;

	public CSteamID userID;

	public string version;

	public SaveData (Hashtable _comHashTable, Hashtable _ofiHashTable, SkinName _activeSkinShip, SkinName _activeSkinUfo, SkinName _activeSkinRocket,
			int _clearedTotal, int _clearedEasy, int _clearedMedium, int _clearedHard, int _stars, int _perfects, CSteamID _userID, string _version) {
		comHashTable = _comHashTable;
		ofiHashTable = _ofiHashTable;
		activeSkinShip = _activeSkinShip;
		activeSkinUfo = _activeSkinUfo;
		activeSkinRocket = _activeSkinRocket;
		clearedTotal = _clearedTotal;
		clearedEasy = _clearedEasy;
		clearedMedium = _clearedMedium;
		clearedHard = _clearedHard;
		stars = _stars;
		perfects = _perfects;
		userID = _userID;
		version = _version;
	}
}
