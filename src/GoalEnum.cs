/*
 * Defines the four goal kinds plus NONE, and maps their exact upper-case names to them; any other
 * string, null included, gives NONE.
 */
using UnityEngine;

public class GoalEnum {

	public enum GOALTYPE {
		BUILD,
		MICROBUILDS,
		CLEAR,
		REPAIR,
		NONE
	}

	public static GOALTYPE ParseGoalType(string type) {
		switch (type) {
		case "BUILD":
			return GOALTYPE.BUILD;
		case "MICROBUILDS":
			return GOALTYPE.MICROBUILDS;
		case "CLEAR":
			return GOALTYPE.CLEAR;
		case "REPAIR":
			return GOALTYPE.REPAIR;
		default:
			return GOALTYPE.NONE;
		}
	}

}
