// Localisation: the static text table (by number id and by key, read from Lokaki.txt beside the program)
// and, as a component on a SpriteText object, a label that shows the text of its Id.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Lokaki : MonoBehaviour
{
	public enum LANGUAGES
	{
		English = 0,
		French,
		Italian,
		German,
		Spanish,
		Portuguese
	}

	public const string TEXT_FILE = "Lokaki.txt";

	public static LANGUAGES m_CurrentLanguage = LANGUAGES.English;

	/// <summary>
	/// Null until the first GetText loads it. When the file is missing it stays an empty table, and
	/// every lookup then gives an empty string.
	/// </summary>
	private static Dictionary<string, string> m_vTexts;
	private static List<ILokakiPanel> m_vPanels = new List<ILokakiPanel>();

	public int m_iId = -1;
	private string m_sText = string.Empty;

	// English is the only text table: every language reads it
	private static void LoadTexts()
	{
		m_vTexts = new Dictionary<string, string>();
		string sPath = Path.Combine(AppContext.BaseDirectory, TEXT_FILE);
		if (!File.Exists(sPath))
		{
			Debug.LogWarning("Lokaki: no text file " + sPath);
			return;
		}
		foreach (string sLine in File.ReadAllLines(sPath))
		{
			// Each line is split at its first '=', so a value may itself contain '='. Lines that
			// start with '#' or '=', or that have no '=', are skipped.
			int iSeparator = sLine.IndexOf('=');
			if (sLine.StartsWith("#") || iSeparator <= 0)
			{
				continue;
			}
			// A later line with the same key overwrites an earlier one. A backslash followed by n
			// in a value becomes a line break.
			m_vTexts[sLine.Substring(0, iSeparator).Trim()] = sLine.Substring(iSeparator + 1).Replace("\\n", "\n");
		}
	}

	public static string GetText(string key)
	{
		if (m_vTexts == null)
		{
			LoadTexts();
		}
		string sText;
		return (key != null && m_vTexts.TryGetValue(key, out sText)) ? sText : string.Empty;
	}

	public static string GetText(int id)
	{
		// A number id is looked up as its decimal text, so id 44 reads the line whose key is 44.
		return GetText(id.ToString());
	}

	public static void SetCurrentLanguage(LANGUAGES language)
	{
		m_CurrentLanguage = language;
		LoadTexts();

		// Destroyed Unity panels compare equal to null and are dropped first. The loop runs over a
		// copy, so InitLabels can add panels while it runs.
		m_vPanels.RemoveAll(panel => panel is UnityEngine.Object && (UnityEngine.Object)panel == null);
		foreach (ILokakiPanel panel in m_vPanels.ToArray())
		{
			panel.InitLabels();
		}
	}

	public static void AddPanel(ILokakiPanel panel)
	{
		if (!m_vPanels.Contains(panel))
		{
			m_vPanels.Add(panel);
		}
	}

	protected void Start()
	{
		// The default id of -1 leaves the label with the text it already has.
		if (m_iId >= 0)
		{
			Id = m_iId;
		}
	}

	public int Id
	{
		get
		{
			return m_iId;
		}
		set
		{
			m_iId = value;
			Text = GetText(value);
		}
	}

	public string Text
	{
		get
		{
			SpriteText label = GetComponent<SpriteText>();
			// Without a SpriteText on the same object, the text is kept only in m_sText.
			return label != null ? label.Text : m_sText;
		}
		set
		{
			m_sText = value;
			SpriteText label = GetComponent<SpriteText>();
			if (label != null)
			{
				label.Text = value;
			}
		}
	}
}
