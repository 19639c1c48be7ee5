// Stand-in for NGUI's Localization (headless): reads the project's table, the text asset
// "Localization" (CSV: a KEY column, then one column per language, named in the first row), and
// looks keys up in the current language; an unknown key gives back the key.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Localization
{
	public static readonly Localization instance = new Localization();

	// The language used until one is set.
	public string startingLanguage;

	static string mLanguage;
	static string[] mLanguages;
	static Dictionary<string, string[]> mDictionary;

	public static string language
	{
		get
		{
			if (mLanguage != null) return mLanguage;
			if (instance.startingLanguage != null) return instance.startingLanguage;
			Load();
			return mLanguages.Length > 0 ? mLanguages[0] : null;
		}
		set { mLanguage = value; }
	}

	public static string Get(string key)
	{
		Load();
		int index = System.Array.IndexOf(mLanguages, language);
		string[] vals;
		if (index >= 0 && mDictionary.TryGetValue(key, out vals) && index < vals.Length) return vals[index];
		return key;
	}

	static void Load()
	{
		if (mDictionary != null) return;
		mDictionary = new Dictionary<string, string[]>();
		mLanguages = new string[0];

		TextAsset asset = Resources.Load("Localization") as TextAsset;
		if (asset == null) return;

		List<string[]> rows = ReadCSV(asset.text.TrimStart('\uFEFF'));
		if (rows.Count == 0) return;

		string[] header = rows[0];
		mLanguages = new string[header.Length - 1];
		System.Array.Copy(header, 1, mLanguages, 0, mLanguages.Length);

		for (int i = 1; i < rows.Count; i++)
		{
			string[] row = rows[i];
			string[] vals = new string[row.Length - 1];
			System.Array.Copy(row, 1, vals, 0, vals.Length);
			mDictionary[row[0]] = vals;
		}
	}

	// Splits CSV text into rows of fields; a quoted field may hold commas, line breaks and "" for a quote.
	// Blank lines are skipped.
	static List<string[]> ReadCSV(string text)
	{
		List<string[]> rows = new List<string[]>();
		List<string> row = new List<string>();
		StringBuilder sb = new StringBuilder();
		bool quoted = false;

		for (int i = 0; i <= text.Length; i++)
		{
			char c = i < text.Length ? text[i] : '\n';
			if (quoted)
			{
				if (c != '"') sb.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') { sb.Append('"'); i++; }
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',') { row.Add(sb.ToString()); sb.Length = 0; }
			else if (c == '\r' || c == '\n')
			{
				if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
				row.Add(sb.ToString());
				sb.Length = 0;
				if (row.Count > 1 || row[0].Length > 0) rows.Add(row.ToArray());
				row.Clear();
			}
			else sb.Append(c);
		}
		return rows;
	}
}
