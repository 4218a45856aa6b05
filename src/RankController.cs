/*
 * Holds a static rank ID; null or empty means global mode, and each set raises forceUpdate.
 */
using UnityEngine;

public class RankController  {
	private static string _id = null;

	public static string ID {
		get { return _id; }
		set { _id = value;forceUpdate = true;}
	}

	public static bool isGlobalMode {
		get {
			return string.IsNullOrEmpty (ID);
		}
	}

	public static bool forceUpdate {
		get;set;
	}
}
