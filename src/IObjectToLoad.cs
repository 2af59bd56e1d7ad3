// Something UtilityWWW downloads (ImageToDownload): its URL, and what to do with the texture (null when the download failed).
using UnityEngine;

public interface IObjectToLoad
{
	string GetUrl();
	void OnLoaded(Texture texture);
}
