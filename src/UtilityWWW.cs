// Download queue for pictures (engine WWW), one at a time, with a texture cache by URL.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class UtilityWWW
{
	public delegate void Callback(IObjectToLoad loaded);

	/// <summary>
	/// Pending requests; the one being loaded stays at the head until its download ends, so
	/// PrintCache counts it as waiting.
	/// </summary>
	private static Queue<IObjectToLoad> m_qToLoad = new Queue<IObjectToLoad>();
	private static Dictionary<string, Texture> m_vCache = new Dictionary<string, Texture>();
	private static MonoBehaviour m_Loader;

	public static void AddToList(IObjectToLoad obj)
	{
		m_qToLoad.Enqueue(obj);
		// Only one LoadAll runs at a time: it clears m_Loader once the queue empties, so the next
		// request starts a new coroutine.
		if (m_Loader == null)
		{
			m_Loader = Scheduler.GetRunner();
			m_Loader.StartCoroutine(LoadAll());
		}
	}

	public static void LoadImage(GameObject target, string url)
	{
		AddToList(new ImageToDownload(target, url));
	}

	public static void ClearCache()
	{
		m_vCache.Clear();
	}

	public static string PrintCache()
	{
		return "Images cached: " + m_vCache.Count + ", waiting: " + m_qToLoad.Count;
	}

	private static IEnumerator LoadAll()
	{
		while (m_qToLoad.Count > 0)
		{
			IObjectToLoad obj = m_qToLoad.Peek();
			// A null URL counts as empty; an empty or cached URL skips the download but still
			// waits one frame before its callback.
			string sUrl = obj.GetUrl() ?? string.Empty;
			Texture texture;
			if (sUrl.Length > 0 && !m_vCache.TryGetValue(sUrl, out texture))
			{
				WWW www = new WWW(sUrl);
				while (!www.isDone)
				{
					yield return null;
				}
				// A failed download caches nothing, so TryGetValue below leaves texture null for
				// OnLoaded and a later request retries the URL.
				if (string.IsNullOrEmpty(www.error))
				{
					m_vCache[sUrl] = www.texture;
				}
				www.Dispose();
			}
			else
			{
				yield return null;
			}
			m_qToLoad.Dequeue();
			m_vCache.TryGetValue(sUrl, out texture);
			obj.OnLoaded(texture);
		}
		m_Loader = null;
	}
}
