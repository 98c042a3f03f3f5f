using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CommaSeparator
{
	/// <summary>
	/// At most two decimals are written, e.g. 1.234 becomes "1.23" and 2.0 becomes "2", so values
	/// do not round-trip exactly.
	/// </summary>
	private const string DEFAULT_FORMAT = "0.##";

	private const char DEFAULT_SEPARATOR = ',';
	
	public static string Separate(Vector3 vector)
	{
		return FloatToString(vector.x) + DEFAULT_SEPARATOR + FloatToString(vector.y) + DEFAULT_SEPARATOR + FloatToString(vector.z);
	}
	
	/// <summary>
	/// Turns a csv string into a Vector3 
	/// e.g. "1.1,2.2,3.3" => new Vector3(1.1f, 2.2f, 3.3f)
	/// </summary>
	public static Vector3 AsVector3(string vec3)
	{
		float[] floats = AsFloatArray(vec3);
		// Fewer than three values gives zero, and values past the third are ignored.
		if (floats.Length < 3)
			return Vector3.zero;
		return new Vector3(floats[0], floats[1], floats[2]);
	}
	
	public static string Separate(Quaternion quaternion)
	{
		return FloatToString(quaternion.x) + DEFAULT_SEPARATOR + FloatToString(quaternion.y) + DEFAULT_SEPARATOR + FloatToString(quaternion.z) + DEFAULT_SEPARATOR + FloatToString(quaternion.w);
	}
	
	/// <summary>
	/// Turns a csv string into a Quaternion 
	/// e.g. "1.1,2.2,3.3,4.4" => new Quaternion(1.1f, 2.2f, 3.3f, 4.4f)
	/// </summary>
	public static Quaternion AsQuaternion(string quaternion)
	{
		float[] floats = AsFloatArray(quaternion);
		// Short input gives the identity rotation rather than an all-zero quaternion.
		if (floats.Length < 4)
			return Quaternion.identity;
		return new Quaternion(floats[0], floats[1], floats[2], floats[3]);
	}
	
	public static int[] AsIntArray(string ints)
	{
		return AsIntArray(ints, DEFAULT_SEPARATOR);
	}
	
	
	/// <summary>
	/// Turns a csv string into a int[] 
	/// e.g. "1,2,3,4" => new int[]{1,2,3,4}
	/// </summary>
	public static int[] AsIntArray(string ints, char seperator)
	{
		// Every piece must parse, so "1,,2" or a trailing comma throws FormatException. A null
		// string throws on Length.
		if (ints.Length == 0)
			return new int[] {};
		
		var floatStrings = ints.Split(seperator);
		return floatStrings.Select(x => int.Parse(x)).ToArray();
	}
	
	public static float[] AsFloatArray(string floats)
	{
		return AsFloatArray(floats, DEFAULT_SEPARATOR);
	}
	
	/// <summary>
	/// Turns a csv string into a float[] 
	/// e.g. "1.1,2.2,3.3,4.4" => new float[]{1.1f,2.2f,3.3f,4.4f}
	/// </summary>
	public static float[] AsFloatArray(string floats, char seperator)
	{
		if (floats.Length == 0)
			return new float[] {};
		
		// Pieces are not trimmed, and float.Parse reads the invariant '.', as FloatToString writes it.
		var floatStrings = floats.Split(seperator);
		return floatStrings.Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
	}
	
	/// <summary>
	/// Turns a List<string> into a csv string
	/// e.g. new List<string>{"a","b","c"} => "a,b,c"
	/// </summary>
	public static string Separate(List<string> stringList)
	{
		return Separate(stringList.ToArray());
	}
	
	public static List<string> AsStringList(string strings)
	{
		return AsStringList(strings, DEFAULT_SEPARATOR);
	}

	/// <summary>
	/// Turns a csv string into a List<string> 
	/// e.g. "a,b,c" => new List<string>{"a","b","c"}
	/// </summary>
	public static List<string> AsStringList(string strings, char seperator)  
	{
		return AsStringArray(strings, seperator).ToList();
	}
	
	/// <summary>
	/// Turns a string[] into a csv string
	/// e.g. new string[]{"a","b","c"} => "a,b,c"
	/// </summary>
	public static string Separate(string[] stringArray)
	{
		return string.Join(DEFAULT_SEPARATOR.ToString(), stringArray);
	}
	
	public static string[] AsStringArray(string strings)
	{
		return AsStringArray(strings, DEFAULT_SEPARATOR);
	}
	
	/// <summary>
	/// Turns a csv string into a string[]
	/// e.g. "a,b,c" => new string[]{"a","b","c"}
	/// </summary> 
	public static string[] AsStringArray(string strings, char seperator)
	{
		// Split on an empty string would give one empty element. Returning early makes an empty
		// attribute count as zero items.
		if (strings.Length == 0)
			return new string[] {};
		return strings.Split(seperator);
	}

	/// <summary>
	/// The invariant culture writes '.' as the decimal mark, so it never collides with the separator.
	/// </summary>
	private static string FloatToString(float num)
	{
		return num.ToString(DEFAULT_FORMAT, CultureInfo.InvariantCulture);
	}
}
