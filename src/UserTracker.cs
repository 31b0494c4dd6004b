/*
 * Sends tracking events to user/track; each overload ends in the last, which adds desc only when
 * non-null and discards the response.
 */
using UnityEngine;
using System.Collections;

public class UserTracker: MonoBehaviour {

	public static void log (long id) {
		log (System.Convert.ToString (id));
	}

	public static void log (string id) {
		log (id, null);
	}

	public static void log (string id, Hashtable desc) {
		Hashtable data = new Hashtable ();
		data.Add ("id", id);
		if (desc != null) {
			data.Add ("desc", desc);
		}
		GameServer.CallApi ("user/track", data, null);
	}
}
