// Helpers of the game: object lookup and visibility, text fades, number/currency formats,
// EZ GUI colour tags, chat filter, MD5 and logging.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class UtilityScript
{
	/// <summary>
	/// Words are matched as substrings in any case, so longer words that contain one of these are
	/// starred too.
	/// </summary>
	private static string[] m_vFilteredWords = new string[] { "fuck", "shit", "bitch", "asshole", "bastard", "cunt", "dick" };

	public static T SafeGetComponent<T>(string sGameObjectName) where T : Component
	{
		GameObject go = GameObject.Find(sGameObjectName);
		if (go == null)
		{
			LogError("SafeGetComponent: no object " + sGameObjectName);
			return null;
		}
		// Only a missing object is logged; a missing component still gives null without a message.
		return go.GetComponent<T>();
	}

	public static void SetGameObjectVisible(GameObject go, bool bVisible)
	{
		if (go != null)
		{
			go.SetActiveRecursively(bVisible);
		}
	}

	public static void FadeTextTo(SpriteText text, float fFromAlpha, float fToAlpha, float fDuration, float fDelay = 0)
	{
		if (text == null)
		{
			return;
		}
		// Only alpha is replaced, so the fade keeps the label's own red, green and blue.
		Color cFrom = text.color;
		Color cTo = text.color;
		cFrom.a = fFromAlpha;
		cTo.a = fToAlpha;
		FadeText.Do(text, EZAnimation.ANIM_MODE.FromTo, cFrom, cTo, EZAnimation.linear, fDuration, fDelay, null, null);
	}

	public static string GetCurrencyFormat()
	{
		return "{0:#,0}";
	}

	// whole amounts (gold) without decimals, prices in real money with two
	public static string CurrencyFormat(float value)
	{
		// A value with no fraction goes through the grouped whole format: 1500f gives "1,500". Any
		// fraction gives two decimals: 2.5f gives "2.50".
		if (value == Math.Floor(value))
		{
			return string.Format(CultureInfo.InvariantCulture, GetCurrencyFormat(), (long)value);
		}
		return value.ToString("#,0.00", CultureInfo.InvariantCulture);
	}

	public static string CurrencyFormatAbbreviated(int value)
	{
		// Values below 100,000 in size are written in full (99999 gives "99,999"). From 100,000 up
		// they are abbreviated: 250000 is passed on as 250 with "K".
		return (Math.Abs(value) < 100000) ? CurrencyFormat(value) : AbbreviateNumber(value);
	}

	public static string AbbreviateNumber(int value)
	{
		// Below 1,000 the value goes in unscaled with no suffix. The largest threshold reached
		// picks the divisor and suffix, so 1,500,000 is passed as 1.5 with "M". The "0.#" format
		// writes at most one decimal.
		NumberAbbrev abbrev = new NumberAbbrev(value, string.Empty);
		if (Math.Abs(value) >= 1000000000)
		{
			abbrev = new NumberAbbrev(value / 1000000000f, "B");
		}
		else if (Math.Abs(value) >= 1000000)
		{
			abbrev = new NumberAbbrev(value / 1000000f, "M");
		}
		else if (Math.Abs(value) >= 1000)
		{
			abbrev = new NumberAbbrev(value / 1000f, "K");
		}
		return abbrev.Value.ToString("0.#", CultureInfo.InvariantCulture) + abbrev.Representation;
	}

	public static string DecimalFormat(int value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string ThousandFormat(int value)
	{
		return DecimalFormat(value);
	}

	public static string GetFirstWord(string s)
	{
		if (string.IsNullOrEmpty(s))
		{
			return string.Empty;
		}
		// Outer spaces are trimmed first and only spaces split words, so " big win" gives "big".
		return s.Trim().Split(' ')[0];
	}

	// EZ GUI text takes a colour as its "RGBA(r, g, b, a)" tag: every highlighted text gets the highlight colour
	public static string ParseColor(string text, Color normalColor, Color highlightColor, string[] highlightedTexts)
	{
		foreach (string sHighlight in highlightedTexts)
		{
			if (!string.IsNullOrEmpty(sHighlight))
			{
				// Each occurrence is wrapped in the highlight tag and followed by the normal tag,
				// so the colour returns to normal right after it.
				text = text.Replace(sHighlight, highlightColor.ToString() + sHighlight + normalColor.ToString());
			}
		}
		// The normal tag in front sets the colour of the text before the first highlight.
		return normalColor.ToString() + text;
	}

	public static string ReplaceParseColor(string text, string tag, string value, Color highlightColor, Color normalColor)
	{
		return text.Replace(tag, highlightColor.ToString() + value + normalColor.ToString());
	}

	public static string FilteredMessage(string s)
	{
		foreach (string sWord in m_vFilteredWords)
		{
			int iIndex = s.IndexOf(sWord, StringComparison.OrdinalIgnoreCase);
			while (iIndex >= 0)
			{
				s = s.Substring(0, iIndex) + new string('*', sWord.Length) + s.Substring(iIndex + sWord.Length);
				// The search resumes after the stars just written, so they are never scanned
				// again, and a word repeated back to back gets both copies starred.
				iIndex = s.IndexOf(sWord, iIndex + sWord.Length, StringComparison.OrdinalIgnoreCase);
			}
		}
		return s;
	}

	public static string ToMD5(string s)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] vHash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in vHash)
			{
				// Each byte becomes two lower-case hex digits, so the 16-byte hash gives a
				// 32-character string.
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	// how far the pointer moved since the last input, in the space of relativeTo
	public static Vector3 CalculateRelativePos(ref POINTER_INFO ptr, GameObject obj, GameObject relativeTo)
	{
		Vector3 vOrigin = relativeTo.transform.InverseTransformPoint(Vector3.zero);
		// inputDelta is a displacement, so subtracting the transformed origin removes relativeTo's
		// position and keeps only its rotation and scale.
		return relativeTo.transform.InverseTransformPoint(ptr.inputDelta) + vOrigin * -1f;
	}

	public static void LogError(string msg)
	{
		// Errors are logged at warning level and are told apart only by the "[Error] " prefix.
		Debug.LogWarning("[Error] " + msg);
	}

	public static void LogInfo(string msg)
	{
		Debug.Log(msg);
	}
}
