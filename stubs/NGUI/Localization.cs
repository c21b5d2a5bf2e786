// Stand-in for the NGUI UI kit: Localization (key -> text from a JSON dictionary; an unknown key reads as itself).
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class Localization
{
	public delegate byte[] LoadFunction(string path);

	public static LoadFunction loadFunction;
	public static bool localizationHasBeenSet = false;

	static Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	// The file "Localization": through loadFunction when set, else Resources.
	// Either {"key": "text", …} or {"key": {"<language>": "text", …}, …}: the language the game keeps in
	// PlayerPrefs "LANGUAGE" (e.g. "Korean"), else the first one.
	static void LoadDictionary()
	{
		localizationHasBeenSet = true;
		mDictionary.Clear();
		byte[] bytes = null;
		if (loadFunction != null) bytes = loadFunction("Localization");
		else
		{
			TextAsset asset = Resources.Load<TextAsset>("Localization");
			if (asset != null) bytes = asset.bytes;
		}
		if (bytes == null) return;
		string language = PlayerPrefs.GetString("LANGUAGE", "");
		using (JsonDocument doc = JsonDocument.Parse(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF')))
		{
			foreach (JsonProperty p in doc.RootElement.EnumerateObject())
			{
				if (p.Value.ValueKind == JsonValueKind.String) { mDictionary[p.Name] = p.Value.GetString(); continue; }
				if (p.Value.ValueKind != JsonValueKind.Object) continue;
				foreach (JsonProperty lang in p.Value.EnumerateObject())
				{
					if (lang.Value.ValueKind != JsonValueKind.String) continue;
					if (!mDictionary.ContainsKey(p.Name) || lang.Name == language) mDictionary[p.Name] = lang.Value.GetString();
				}
			}
		}
	}

	public static string Get(string key)
	{
		if (!localizationHasBeenSet) LoadDictionary();
		if (key == null) return null;
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}
}
