using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The extension calls the files make on strings and sequences. The string readers hand on to
/// Separator, which writes the save game's values.
/// </summary>
public static class Extensions {
	public static string[] AsStringArray(this string strings) {
		return Separator.AsStringArray(strings);
	}

	public static Vector3 AsVector3(this string vec3) {
		return Separator.AsVector3(vec3);
	}

	public static Quaternion AsQuaternion(this string quaternion) {
		return Separator.AsQuaternion(quaternion);
	}

	public static List<string> AsList(this string strings) {
		return Separator.AsList(strings);
	}

	/// <summary>
	/// One element picked with the engine's Random; default(T) for an empty sequence.
	/// </summary>
	public static T RandomElement<T>(this IEnumerable<T> sequence) {
		List<T> list = sequence.ToList();
		if(list.Count == 0)
			return default(T);
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates) with the engine's Random.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list) {
		for(int i = list.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}
