/*
 * Static helpers for hashing, sequential ids, reading fields from JSONObject, color conversion and
 * turning digit strings into int arrays and back.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Utils
{
	private static int id;

	public static string Md5Sum(string strToEncrypt)
	{
		UTF8Encoding encoding = new UTF8Encoding();
		byte[] bytes = encoding.GetBytes(strToEncrypt);
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hash = md5.ComputeHash(bytes);
		string text = string.Empty;
		for (int i = 0; i < hash.Length; i++)
		{
			// Each byte becomes two lowercase hex digits, so 0x0a gives 0a and a 16-byte hash
			// yields 32 characters.
			text += Convert.ToString(hash[i], 16).PadLeft(2, '0');
		}
		return text.PadLeft(32, '0');
	}

	public static int GetNextID()
	{
		return Utils.id++;
	}

	public static int getJsonInt(JSONObject json, string aField)
	{
		// Number fields are converted from the n value; other fields are parsed from their string
		// form, which throws if it is not numeric.
		if (json.GetField(aField).IsNumber)
		{
			return Convert.ToInt32(json.GetField(aField).n);
		}
		return Convert.ToInt32(json.GetField(aField).ToString());
	}

	public static int strToInt(string value)
	{
		return int.Parse(value);
	}

	public static string getJSONString(JSONObject json, string aField)
	{
		return Utils.UnquoteString(json.GetField(aField).ToString());
	}

	public static string UnquoteString(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return str;
		}
		int length = str.Length;
		// Strips one pair of surrounding double quotes: "abc" gives abc, while a lone quote
		// character is kept.
		if (length > 1 && str[0] == '"' && str[length - 1] == '"')
		{
			str = str.Substring(1, length - 2);
		}
		return str;
	}

	public static bool getJsonBoolFromInt(JSONObject json, string aField)
	{
		return Utils.getJsonInt(json, aField) == 1;
	}

	public static void vibrate()
	{
		if (Vibration.HasVibrator())
		{
			Vibration.Vibrate();
		}
	}

	public static Color createColor(int r, int g, int b, float a = 1f)
	{
		// Scales 0 to 255 channel values to the 0 to 1 range Color uses; 255 gives 1.
		return new Color(r / 255f, g / 255f, b / 255f, a);
	}

	public static string intArrayToStr(int[] array)
	{
		string text = string.Empty;
		for (int i = 0; i < array.Length; i++)
		{
			text += array[i];
		}
		return text;
	}

	public static int[] strToIntArray(string str)
	{
		// One digit per character: 305 gives [3, 0, 5] and any non-digit throws; intArrayToStr
		// reverses this only when every element is a single digit.
		int[] array = new int[str.Length];
		for (int i = 0; i < str.Length; i++)
		{
			array[i] = Utils.strToInt(str[i].ToString());
		}
		return array;
	}

	public static List<int> strToListInt(string str)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < str.Length; i++)
		{
			list.Add(Utils.strToInt(str[i].ToString()));
		}
		return list;
	}
}
