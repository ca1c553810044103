// Stand-in for NGUI's Localization (outside library): reads the CSV text asset "Localization" (KEY,<language>,...) through Resources and answers keys for the chosen language; a missing key comes back as itself.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	public delegate void OnLocalizeNotification();

	public static OnLocalizeNotification onLocalize;

	static Dictionary<string, string[]> mDictionary;
	static string[] mLanguages = new string[0];
	static string mLanguage;
	static int mLanguageIndex = -1;

	public static Dictionary<string, string[]> dictionary { get { LoadIfNeeded(); return mDictionary; } }
	public static string[] knownLanguages { get { LoadIfNeeded(); return mLanguages; } }

	public static string language
	{
		get
		{
			if (string.IsNullOrEmpty(mLanguage)) Select(PlayerPrefs.GetString("Language", "English"));
			return mLanguage;
		}
		set
		{
			if (mLanguage == value || string.IsNullOrEmpty(value)) return;
			Select(value);
			PlayerPrefs.SetString("Language", mLanguage);
			if (onLocalize != null) onLocalize();
			foreach (Transform t in Object.FindObjectsOfType<Transform>())
				if (t.parent == null) t.gameObject.BroadcastMessage("OnLocalize", SendMessageOptions.DontRequireReceiver);
		}
	}

	// Picks the column of the language; an unknown language falls back to the first column.
	static void Select(string lang)
	{
		LoadIfNeeded();
		mLanguageIndex = System.Array.IndexOf(mLanguages, lang);
		if (mLanguageIndex < 0 && mLanguages.Length > 0) { mLanguageIndex = 0; lang = mLanguages[0]; }
		mLanguage = lang;
	}

	public static bool Exists(string key) { return dictionary.ContainsKey(key); }

	public static string Get(string key)
	{
		if (key == null) return null;
		if (string.IsNullOrEmpty(mLanguage)) Select(PlayerPrefs.GetString("Language", "English"));
		string[] vals;
		if (mLanguageIndex < 0 || !mDictionary.TryGetValue(key, out vals)) return key;
		string s = mLanguageIndex < vals.Length ? vals[mLanguageIndex] : null;
		return string.IsNullOrEmpty(s) && vals.Length > 0 ? vals[0] : s;
	}

	static void LoadIfNeeded()
	{
		if (mDictionary != null) return;
		mDictionary = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null) return;
		List<List<string>> rows = ReadCSV(asset.text);
		if (rows.Count == 0) return;
		List<string> header = rows[0];
		mLanguages = header.GetRange(1, header.Count - 1).ToArray();
		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (row.Count < 2 || string.IsNullOrEmpty(row[0])) continue;
			mDictionary[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
		}
	}

	// Comma-separated rows; a field in double quotes may hold commas, line breaks and "" for a quote; \n in a field is a line break.
	static List<List<string>> ReadCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); ++i; }
				else quoted = false;
			}
			else if (c == '"') { quoted = true; any = true; }
			else if (c == ',') { row.Add(field.ToString().Replace("\\n", "\n")); field.Length = 0; any = true; }
			else if (c == '\n' || c == '\r')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				if (any || field.Length > 0) { row.Add(field.ToString().Replace("\\n", "\n")); rows.Add(row); }
				row = new List<string>();
				field.Length = 0;
				any = false;
			}
			else { field.Append(c); any = true; }
		}
		if (any || field.Length > 0) { row.Add(field.ToString().Replace("\\n", "\n")); rows.Add(row); }
		return rows;
	}
}
