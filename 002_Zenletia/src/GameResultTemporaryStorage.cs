/*
 * Keeps one pending game result in PlayerPrefs so it can be sent later. SaveResultData prefixes
 * the JSON with IvKey, encrypts it with SimpleAes and stores it under one key, replacing any
 * earlier result. RestoreResultData decrypts the stored text, checks that it parses into a
 * Hashtable, and sends it with a save-game request, deleting the stored copy whether the request
 * succeeds or fails.
 */
using System;
using System.Collections;
using Zenletia.Model;
using Zenletia.Support;
using LitJson;
using UnityEngine;
using Logger = Zentazo.Logger;

public static class GameResultTemporaryStorage
{
    private const string PLAYER_PREFS_SAVE_KEY = "RecentResult";
	private const string IvKey = "HELLOWORLDTHISIS";

    public static void SaveResultData(string jsonData)
    {
        try
		{
			SimpleAes simpleAes = new SimpleAes();
			jsonData = IvKey + jsonData;
			string encryptData = simpleAes.Encrypt(jsonData);
			simpleAes.Dispose();

			PlayerPrefs.SetString(PLAYER_PREFS_SAVE_KEY, encryptData);
			PlayerPrefs.Save();

			Logger.LogWarning("DataSaved");
        }
		catch (Exception e)
		{ }
	}

    public static void RestoreResultData()
	{
		// Any failure while decrypting or parsing returns quietly and leaves the stored copy in
		// place.
		string encryptData = PlayerPrefs.GetString(PLAYER_PREFS_SAVE_KEY, null);
		if (string.IsNullOrEmpty(encryptData))
			return;

		string resultData = null;
		try
		{
			SimpleAes simpleAes = new SimpleAes();
			resultData = simpleAes.Decrypt(encryptData);
			simpleAes.Dispose();
		}
		catch (Exception e)
		{ return; }

		if (string.IsNullOrEmpty(resultData))
			return;

		Hashtable jsonDictionary = null;
		try
		{
			jsonDictionary = JsonMapper.ToObject<Hashtable>(resultData);
		}
		catch (Exception e)
		{ return; }

		
		if (jsonDictionary == null)
			return;

		try
		{
			ApiRequest.SaveGame().SetRawData(resultData).SetIgnoreError(true).Call(
				(Result result) =>
				{
					DeleteResultData();
				},
				(ApiErrorType type) =>
				{
					DeleteResultData();
				}
			);
		}
		catch (Exception e)
		{ }
	}

	public static void DeleteResultData()
	{
		PlayerPrefs.DeleteKey(PLAYER_PREFS_SAVE_KEY);
		PlayerPrefs.Save();
	}
}
