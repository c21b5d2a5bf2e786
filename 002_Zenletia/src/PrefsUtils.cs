/*
 * Stores and reads objects as JSON strings in PlayerPrefs using LitJson. Missing keys and read
 * failures return defaultValue, and write failures are only logged.
 */
using UnityEngine;
using System;
using Valvador.LitJson;
using LitJson;

public static class PrefsUtils
{
	public static T GetObject<T>(string key, T defaultValue = default(T))
	{	// 파싱 실패시 defaultValue
		try {
			string tempString = PlayerPrefs.GetString (key);
			
			if (string.IsNullOrEmpty (tempString))
				return defaultValue;
			return JsonMapper.ToObject<T> (tempString);
		} catch(Exception e) {
			Debug.LogException(e);
			return defaultValue;
		}
	}
	
	public static void SetObject(string key, object value)
	{
		try {
			PlayerPrefs.SetString (key, JsonMapper.ToJson(value) );
		} catch (Exception e) {
			Debug.LogException (e);
		}
	}
}
