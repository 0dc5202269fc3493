using UnityEngine;

public static class UtilityMethods {
  
	// Convert seconds into Minutes and Seconds
	public static string FromSecondsToMinutesAndSeconds(float seconds){
	    int s = (int)(seconds % 60);
	    // Minutes are taken modulo 60, so hours wrap: 3725 seconds gives "02:05".
	    int m = (int)((seconds / 60) % 60);
	    return m.ToString("D2") + ":" + s.ToString("D2");
	}
}
