// Stand-in for Unity's smaller services the game uses: Time, Application, PlayerPrefs, Input, GUI, Debug,
// WWW, the on-screen keyboard, vibration, Profiler, the Android Java bridge, attributes and enums.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using System.Text.Json;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}

	public enum SystemLanguage
	{
		English = 10
	}

	public enum iPhoneKeyboardType
	{
		Default = 0
	}

	public sealed class SerializeField : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class Time
	{
		public static float time { get { return Engine.Time; } }
		/// <summary>
		/// Gives the same clock as time here, so the two never differ; in Unity
		/// realtimeSinceStartup counts real seconds since startup and is not affected by
		/// Time.timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.Time; } }
		public static float timeSinceLevelLoad { get { return (float)(Engine.s_dTime - Engine.s_dLevelLoadTime); } }
		public static float deltaTime { get { return Engine.s_fDeltaTime; } }
	}

	public class AsyncOperation
	{
		internal string m_sScene;
		internal long m_iFrame;
		internal double m_dDue;
		internal float m_fProgress;
		internal bool m_bDone;

		internal AsyncOperation()
		{
		}

		public bool isDone { get { return m_bDone; } }
		public float progress { get { return m_fProgress; } }
	}

	public sealed class Application
	{
		/// <summary>
		/// Always Android on whatever machine runs this; Unity reports the platform the player is
		/// actually running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>
		/// A plain stored flag with no effect here; in Unity it decides whether the player keeps
		/// updating while the application is not focused.
		/// </summary>
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Always English; Unity returns the language the device's operating system is set to.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static void Quit()
		{
			// Only raises a flag for the engine loop; Unity's Quit shuts the player down, and it
			// is ignored in the editor.
			Engine.QuitRequested = true;
		}

		// the scene is built by Engine.SceneLoader after the load time a phone needs; objects not kept by DontDestroyOnLoad go first
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation pLoad = new AsyncOperation { m_sScene = name, m_iFrame = Engine.s_iFrame, m_dDue = Engine.s_dTime + 1.5 };
			Engine.s_Loads.Add(pLoad);
			return pLoad;
		}
	}

	// kept in Engine.PlayerPrefsFile as a JSON object of strings (memory only when that is null)
	public sealed class PlayerPrefs
	{
		internal static Dictionary<string, string> s_Values;
		private static string s_sLoadedFrom;

		private static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null || s_sLoadedFrom != Engine.PlayerPrefsFile)
				{
					s_sLoadedFrom = Engine.PlayerPrefsFile;
					s_Values = s_sLoadedFrom != null && File.Exists(s_sLoadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_sLoadedFrom))
						: new Dictionary<string, string>();
				}
				return s_Values;
			}
		}

		private static void Set(string key, string value)
		{
			Values[key] = value;
			// Writes the whole file on every set; Unity keeps changes in memory and writes them to
			// disk only on Save or when the application quits.
			Save();
		}

		public static void Save()
		{
			if (Engine.PlayerPrefsFile != null && s_Values != null)
				File.WriteAllText(Engine.PlayerPrefsFile, JsonSerializer.Serialize(s_Values));
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				Save();
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out string sValue) ? sValue : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out string sValue) && int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out int iValue) ? iValue : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value.ToString("R", CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Values.TryGetValue(key, out string sValue) && float.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out float fValue) ? fValue : defaultValue;
		}
	}

	public sealed class Input
	{
		// true during the frame after Engine.PressKey
		public static bool GetKey(KeyCode key)
		{
			return Engine.s_KeysNow.Contains(key);
		}
	}

	// nothing is drawn, the texts are recorded; a button "pressed" with Engine.PressGuiButton answers true once inside OnGUI
	public sealed class GUI
	{
		public static void Label(Rect position, string text)
		{
			Engine.s_lGuiLabels.Add(text);
		}

		public static bool Button(Rect position, string text)
		{
			Engine.s_lGuiLabels.Add(text);
			if (!Engine.s_bInGui || Engine.s_sGuiButtonNow == null || Engine.s_sGuiButtonNow != text)
				return false;
			Engine.s_sGuiButtonNow = null;
			return true;
		}
	}

	public sealed class GUILayout
	{
		public static void Label(string text)
		{
			Engine.s_lGuiLabels.Add(text);
		}
	}

	public sealed class Debug
	{
		public static void Log(object message)
		{
			Engine.Log?.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Engine.Log?.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context)
		{
			// The context object is dropped; Unity uses it to highlight that object in the editor
			// when the console entry is selected.
			LogWarning(message);
		}
	}

	public sealed class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(GC.GetTotalMemory(false), uint.MaxValue); } }
	}

	// text and done are set by Engine.TypeText
	public sealed class iPhoneKeyboard
	{
		internal bool m_bDone;

		private iPhoneKeyboard()
		{
		}

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get { return m_bDone; } }

		/// <summary>
		/// Only text is used here, and keyboardType, autocorrection, multiline, secure, alert and
		/// textPlaceholder are ignored; Unity uses them to set up the device keyboard it opens.
		/// </summary>
		public static iPhoneKeyboard Open(string text, iPhoneKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			Engine.s_Keyboard = new iPhoneKeyboard { text = text ?? "", active = true };
			return Engine.s_Keyboard;
		}
	}

	public sealed class iPhoneUtils
	{
		public static void Vibrate()
		{
			// Counts the call and logs a line; Unity's call makes the device vibrate.
			Engine.VibrateCount++;
			Engine.Log?.WriteLine("(vibrate)");
		}
	}

	// file:// URLs are read for real; there is no network here, so anything else ends with an error
	public sealed class WWW
	{
		private readonly Texture2D m_Texture;

		public WWW(string url)
		{
			try
			{
				if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					throw new IOException("no network access: " + url);
				string sPath = Uri.TryCreate(url, UriKind.Absolute, out Uri pUri) && string.IsNullOrEmpty(pUri.Host)
					? pUri.LocalPath
					: Uri.UnescapeDataString(url.Substring("file://".Length));
				m_Texture = new Texture2D(File.ReadAllBytes(sPath));
			}
			catch (Exception pError)
			{
				error = pError.Message;
			}
		}

		/// <summary>
		/// Always true because the constructor reads the file before it returns; in Unity a WWW
		/// starts out not done and becomes done only when the download finishes.
		/// </summary>
		public bool isDone { get { return true; } }
		public string error { get; private set; }
		public Texture2D texture { get { return m_Texture; } }
		public void Dispose() { }	// nothing native held here
	}

	// the Java class is the .NET type with the same full name; static methods are called by reflection
	public class AndroidJavaObject
	{
		internal Type m_Type;

		public void CallStatic(string methodName, params object[] args)
		{
			Call(methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			object pResult = Call(methodName, args);
			if (pResult == null)
				return default(ReturnType);
			if (pResult is ReturnType)
				return (ReturnType)pResult;
			return (ReturnType)Convert.ChangeType(pResult, typeof(ReturnType), CultureInfo.InvariantCulture);
		}

		private object Call(string sMethod, object[] aArgs)
		{
			aArgs = aArgs ?? new object[] { null };
			MethodInfo pBest = null;
			int iBest = -1;
			foreach (MethodInfo pMethod in m_Type.GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				ParameterInfo[] aParams = pMethod.GetParameters();
				if (pMethod.Name != sMethod || aParams.Length != aArgs.Length)
					continue;
				int iScore = 0;
				for (int i = 0; i < aArgs.Length && iScore >= 0; i++)
				{
					Type pParam = aParams[i].ParameterType;
					if (aArgs[i] == null)
						iScore = pParam.IsValueType ? -1 : iScore;
					else if (aArgs[i].GetType() == pParam)
						iScore += 2;
					else if (pParam.IsInstanceOfType(aArgs[i]))
						iScore += 1;
					else if (!(aArgs[i] is IConvertible) || !typeof(IConvertible).IsAssignableFrom(pParam))
						iScore = -1;
				}
				if (iScore > iBest)
				{
					pBest = pMethod;
					iBest = iScore;
				}
			}
			if (pBest == null)
				throw new MissingMethodException(m_Type.FullName, sMethod);
			ParameterInfo[] aBestParams = pBest.GetParameters();
			object[] aCall = new object[aArgs.Length];
			for (int i = 0; i < aArgs.Length; i++)
			{
				Type pParam = aBestParams[i].ParameterType;
				aCall[i] = aArgs[i] == null || pParam.IsInstanceOfType(aArgs[i]) ? aArgs[i] : Convert.ChangeType(aArgs[i], pParam, CultureInfo.InvariantCulture);
			}
			return pBest.Invoke(null, BindingFlags.DoNotWrapExceptions, null, aCall, null);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
		{
			m_Type = FindType(className);
			if (m_Type == null)
				throw new TypeLoadException("AndroidJavaClass: no class " + className);
		}

		// loaded assemblies of this load context first, then the *.dll beside the app
		private static Type FindType(string sName)
		{
			Assembly pOwn = typeof(AndroidJavaClass).Assembly;
			AssemblyLoadContext pContext = AssemblyLoadContext.GetLoadContext(pOwn) ?? AssemblyLoadContext.Default;
			foreach (Assembly pAssembly in pContext.Assemblies)
			{
				Type pType = pAssembly.GetType(sName);
				if (pType != null)
					return pType;
			}
			List<string> pDirs = new List<string> { AppContext.BaseDirectory };
			if (!string.IsNullOrEmpty(pOwn.Location))
				pDirs.Add(Path.GetDirectoryName(pOwn.Location));
			foreach (string sDir in pDirs)
			{
				foreach (string sFile in Directory.GetFiles(sDir, "*.dll"))
				{
					try
					{
						Type pType = pContext.LoadFromAssemblyName(AssemblyName.GetAssemblyName(sFile)).GetType(sName);
						if (pType != null)
							return pType;
					}
					catch (Exception)
					{
						// not a loadable .NET assembly
					}
				}
			}
			return null;
		}
	}
}
