/*
 * Parses level text into Pulses. Lines from index 14 onward each hold a spawn tick and
 * space-separated tokens. A token's first character is a path position from 1 to 9, and its second
 * is an enemy letter from a to m, mapped to 1 to 13. Each token is stored as Vector2(position,
 * type). Bad tokens are dropped, and a line with no valid token or an unparsable tick gives null
 * and is skipped. The list and dictionary variants differ only in the container, and the TextAsset
 * overloads first split on '\n'.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Pulse {
	public string name;
	public int spawnTick;
	/// <summary>
	/// x is the path position and y the enemy type number.
	/// </summary>
	public List<Vector2> pptList = new List<Vector2> ();

	public Pulse (int _spawnTick, List <Vector2> _pptList) {
		name = _spawnTick.ToString ();
		spawnTick = _spawnTick;
		pptList = _pptList;
	}
}

public abstract class PulseLogic {

	protected PulseLogic () {}

	private static Dictionary <string, int> dl;

	private static string [] ExtractPulseStrings (string [] levelStrings) {
		// The first 14 lines are skipped. With fewer than 14 lines the array size is negative and
		// the allocation throws.
		string [] extractedPulseStrings = new string [levelStrings.Length - 14];
		for (int i = 14; i < levelStrings.Length; i++) {
			extractedPulseStrings [i - 14] = levelStrings [i];
		}
		return extractedPulseStrings;
	}

	public static List<Pulse> ExtractPulseList (string [] levelStrings) {
		string [] pulseStrings = ExtractPulseStrings (levelStrings);
		List<Pulse> pulseList = new List<Pulse> ();
		for (int i = 0; i < pulseStrings.Length; i++) {
			Pulse pulse = ExtractPulse (pulseStrings [i]);
			if (pulse != null) {
				pulseList.Add (pulse);
			}
		}
		return (pulseList);
	}

	public static List<Pulse> ExtractPulseList (TextAsset levelTxt) {
		string levelString = levelTxt.ToString ();
		string [] levelStrings = levelString.Split ('\n');
		string [] pulseStrings = ExtractPulseStrings (levelStrings);
		List<Pulse> pulseList = new List<Pulse> ();
		for (int i = 0; i < pulseStrings.Length; i++) {
			Pulse pulse = ExtractPulse (pulseStrings [i]);
			if (pulse != null) {
				pulseList.Add (pulse);
			}
		}
		return (pulseList);
	}

	public static Dictionary <int, Pulse> ExtractPulseDic(string [] levelStrings) {
		string[] pulseStrings = ExtractPulseStrings (levelStrings);
		Dictionary <int, Pulse> pulseDic = new Dictionary<int, Pulse> ();
		for (int i = 0; i < pulseStrings.Length; i++) {
			Pulse pulse = ExtractPulse (pulseStrings[i]);
			if (pulse != null) {
				// Keyed by tick, so two lines with the same tick make Add throw, and that
				// exception is not caught here.
				pulseDic.Add (pulse.spawnTick, pulse);
			}
		}
		return pulseDic;
	}

	public static Dictionary <int, Pulse> ExtractPulseDic(TextAsset levelTxt) {
		string levelString = levelTxt.ToString ();
		string [] levelStrings = levelString.Split ('\n');
		string[] pulseStrings = ExtractPulseStrings (levelStrings);
		Dictionary <int, Pulse> pulseDic = new Dictionary<int, Pulse> ();
		for (int i = 0; i < pulseStrings.Length; i++) {
			Pulse pulse = ExtractPulse (pulseStrings[i]);
			if (pulse != null) {
				pulseDic.Add (pulse.spawnTick, pulse);
			}
		}
		return pulseDic;
	}

	/// <summary>
	/// Example: "12 3a 5c" gives tick 12 with (3,1) and (5,3). "12 0a" gives null, since position 0
	/// is rejected. "x 3a" also gives null, because int.Parse throws.
	/// </summary>
	public static Pulse ExtractPulse (string pulseString) {
		try {
			string[] pulseStringSplit = pulseString.Split (' ');
			List<Vector2> pulsePPTList = ExtractPPTList (pulseStringSplit);
			if (pulsePPTList.Count > 0) {
				return (new Pulse (int.Parse (pulseStringSplit[0]), pulsePPTList));
			} else {
				return null;
			}
		} catch {
			return null;
		}
	}

	public static List<Vector2> ExtractPPTList (string [] pulseStringSplit) {
		List<Vector2> pulsePPTList = new List<Vector2> ();
		for (int i = 1; i < pulseStringSplit.Length; i++) {
			try {
				// Only the first two characters are read. "35a" gives position 3 and type "5",
				// which maps to 0, so the token is dropped. One-character or empty tokens throw
				// and are skipped.
				int pathPosition = int.Parse (pulseStringSplit [i][0].ToString());
				int pulseType = EnemyTypeDict (pulseStringSplit[i][1].ToString());
				if (pulseType != 0 && pathPosition > 0 && pathPosition < 10) {
					pulsePPTList.Add (new Vector2 (pathPosition, pulseType));
				}
			} catch {

			}
		}
		return pulsePPTList;
	}

	/// <summary>
	/// Maps an enemy letter to its type number. Any other string gives 0, which ExtractPPTList
	/// treats as invalid.
	/// </summary>
	public static int EnemyTypeDict (string enemyType) {
		switch (enemyType) {
			case "a" :
				return 1;
			case "b" :
				return 2;
			case "c" :
				return 3;
			case "d" :
				return 4;
			case "e" :
				return 5;
			case "f" :
				return 6;
			case "g" :
				return 7;
			case "h" :
				return 8;
			case "i" :
				return 9;
			case "j" :
				return 10;
			case "k" :
				return 11;
			case "l" :
				return 12;
			case "m" :
				return 13;
			default :
				return 0;
		}
	}

	/// <summary>
	/// The inverse of the string overload. Numbers outside 1 to 13 give "x".
	/// </summary>
	public static string EnemyTypeDict (int enemyType) {
		switch (enemyType) {
			case 1 :
				return "a";
			case 2 :
				return "b";
			case 3 :
				return "c";
			case 4 :
				return "d";
			case 5 :
				return "e";
			case 6 :
				return "f";
			case 7 :
				return "g";
			case 8 :
				return "h";
			case 9 :
				return "i";
			case 10 :
				return "j";
			case 11 :
				return "k";
			case 12 :
				return "l";
			case 13 :
				return "m";
			default :
				return "x";
		}
	}
}
