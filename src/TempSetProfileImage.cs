/*
 * Downloads an image from a URL with WWW and applies it as the renderer's main texture once Update
 * sees that the download has finished.
 */
using UnityEngine;

public class TempSetProfileImage : MonoBehaviour
{
	public WWW www;
	public bool bLoaded;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( www != null && !bLoaded && www.isDone )
		{
			renderer.material.mainTexture = www.texture;
			bLoaded = true;
		}
	}
	
	public void SetProfileImage(string sProfileUrl)
	{
		if (www != null)
		{
			www.Dispose();
		}
		// The previous request is disposed first, and the old texture is destroyed only if a
		// download had been applied.
		if (bLoaded)
		{
			Destroy(renderer.material.mainTexture);
		}
		bLoaded = false;
		www = new WWW(sProfileUrl);
	}
	
	public void OnUserChange(string sProfileUrl)
	{
		SetProfileImage(sProfileUrl);
	}
}
