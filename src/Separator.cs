/*
 * Converts vectors, quaternions and string lists to and from separated text, using ',' unless a
 * separator is passed. Vectors and quaternions are written to four decimal places in invariant
 * culture and read back through AsFloatArray, so a round trip keeps only that precision. The array
 * parsers return an empty array for an empty string.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class Separator {
	private const string DEFAULT_FORMAT = "0.0000";
	private const char DEFAULT_SEPARATOR = ',';

	public static string Separate(Vector3 vector) {
		return FloatToString(vector.x) + DEFAULT_SEPARATOR + FloatToString(vector.y) + DEFAULT_SEPARATOR + FloatToString(vector.z);
	}

	public static Vector3 AsVector3(string vec3) {
		float[] coords = AsFloatArray(vec3);
		// Needs at least three values, and a shorter input throws IndexOutOfRangeException. Extra
		// values are ignored. For example, "1.0000,2.5000,-3.0000" gives (1, 2.5, -3).
		return new Vector3(coords[0], coords[1], coords[2]);
	}

	public static string Separate(Quaternion quaternion) {
		return FloatToString(quaternion.x) + DEFAULT_SEPARATOR + FloatToString(quaternion.y) + DEFAULT_SEPARATOR + FloatToString(quaternion.z) + DEFAULT_SEPARATOR + FloatToString(quaternion.w);
	}

	public static Quaternion AsQuaternion(string quaternion) {
		float[] coords = AsFloatArray(quaternion);
		return new Quaternion(coords[0], coords[1], coords[2], coords[3]);
	}

	public static int[] AsIntArray(string ints) {
		return AsIntArray(ints, DEFAULT_SEPARATOR);
	}

	public static int[] AsIntArray(string ints, char seperator) {
		if(ints.Length == 0)
			return new int[0];
		string[] collection = ints.Split(seperator);
		// Split keeps empty entries, so input such as "1,,2" throws a FormatException on the empty
		// element.
		return collection.Select(x => int.Parse(x)).ToArray();
	}

	public static float[] AsFloatArray(string floats) {
		return AsFloatArray(floats, DEFAULT_SEPARATOR);
	}

	public static float[] AsFloatArray(string floats, char seperator) {
		if(floats.Length == 0)
			return new float[0];
		string[] collection = floats.Split(seperator);
		// Invariant culture makes '.' the decimal point on every device locale, which matches the
		// text FloatToString writes.
		return collection.Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
	}

	public static string[] AsStringArray(string strings) {
		return AsStringArray(strings, DEFAULT_SEPARATOR);
	}

	public static string[] AsStringArray(string strings, char seperator) {
		if(strings.Length == 0)
			return new string[0];
		return strings.Split(seperator);
	}

	public static string Separate(List<string> strings) {
		return Separate(strings, DEFAULT_SEPARATOR);
	}

	public static string Separate(List<string> strings, char seperator) {
		return string.Join(seperator.ToString(), strings.ToArray());
	}

	public static List<string> AsList(string strings) {
		// Unlike AsStringArray there is no empty check, so "" gives a list holding one empty
		// string.
		return strings.Split(DEFAULT_SEPARATOR).ToList();
	}

	static string FloatToString(float num) {
		// Rounds to four decimals, so 1.23456f is written as "1.2346".
		return num.ToString(DEFAULT_FORMAT, CultureInfo.InvariantCulture);
	}
}
