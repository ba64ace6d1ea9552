// Stand-in for the I2 Localization asset (not served): the terms and their texts are project data,
// src/Resources/I2Languages.csv (Key,<language>,<language>...), read through Resources.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		const string PrefKey = "I2 Language";
		static List<string> languages;
		static Dictionary<string, List<string>> terms;

		static void Load()
		{
			if (languages != null) return;
			languages = new List<string>();
			terms = new Dictionary<string, List<string>>();
			TextAsset asset = Resources.Load<TextAsset>("I2Languages");
			if (asset == null) { Debug.LogError("I2Languages not found"); return; }
			List<List<string>> rows = ParseCsv(asset.text);
			if (rows.Count == 0) return;
			languages.AddRange(rows[0].GetRange(1, rows[0].Count - 1));
			for (int i = 1; i < rows.Count; i++)
				if (rows[i][0].Length > 0) terms[rows[i][0]] = rows[i];
		}

		static List<List<string>> ParseCsv(string text)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c != '"') field.Append(c);
					else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
					else quoted = false;
				}
				else if (c == '"') quoted = true;
				else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					row.Add(field.ToString()); field.Clear();
					if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
					row = new List<string>();
				}
				else field.Append(c);
			}
			row.Add(field.ToString());
			if (row.Count > 1 || row[0].Length > 0) rows.Add(row);
			return rows;
		}

		/// <summary>
		/// SkipDisabled is ignored here, so every language column of the sheet is returned; in I2
		/// Localization, true leaves out languages marked disabled.
		/// </summary>
		public static List<string> GetAllLanguages(bool SkipDisabled = true)
		{
			Load();
			return new List<string>(languages);
		}

		// remembered in PlayerPrefs; the first language until one is chosen
		public static string CurrentLanguage
		{
			get
			{
				Load();
				string language = PlayerPrefs.HasKey(PrefKey) ? PlayerPrefs.GetString(PrefKey) : null;
				return languages.Contains(language) ? language : languages.Count > 0 ? languages[0] : string.Empty;
			}
			set
			{
				Load();
				if (languages.Contains(value)) PlayerPrefs.SetString(PrefKey, value);
			}
		}

		public static string GetTermTranslation(string term)
		{
			Load();
			List<string> row;
			if (!terms.TryGetValue(term, out row)) return null;
			int column = languages.IndexOf(CurrentLanguage) + 1;
			return column > 0 && column < row.Count ? row[column] : null;
		}
	}

	public static class ScriptLocalization
	{
		public static string RESTART { get { return LocalizationManager.GetTermTranslation("RESTART"); } }
		public static string GAME_DESIGNER { get { return LocalizationManager.GetTermTranslation("GAME_DESIGNER"); } }
		public static string DEVELOPER { get { return LocalizationManager.GetTermTranslation("DEVELOPER"); } }
		public static string COMPOSER { get { return LocalizationManager.GetTermTranslation("COMPOSER"); } }
		public static string PLAY_AGAIN { get { return LocalizationManager.GetTermTranslation("PLAY_AGAIN"); } }
		public static string TAP_TO_PLAY { get { return LocalizationManager.GetTermTranslation("TAP_TO_PLAY"); } }
		public static string LANGUAGE_NAME { get { return LocalizationManager.GetTermTranslation("LANGUAGE_NAME"); } }
		public static string RESET_INFO { get { return LocalizationManager.GetTermTranslation("RESET_INFO"); } }
		public static string RESET_INFO_SINGULAR { get { return LocalizationManager.GetTermTranslation("RESET_INFO_SINGULAR"); } }
		public static string RESET_DONE { get { return LocalizationManager.GetTermTranslation("RESET_DONE"); } }
		public static string RATE_US_QUESTION { get { return LocalizationManager.GetTermTranslation("RATE_US_QUESTION"); } }
		public static string RATE_US { get { return LocalizationManager.GetTermTranslation("RATE_US"); } }
	}
}
