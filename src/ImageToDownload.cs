// A picture to download for a target object (player or achievement image): shows a loading image from its pool
// meanwhile, then puts the texture (or the default one) on the target's material and calls back.
using UnityEngine;

public class ImageToDownload : IObjectToLoad
{
	public const string LOADING_POOL_NAME = "LoadingImagesPool";

	protected GameObject m_Target;
	protected string m_sUrl;
	protected UtilityWWW.Callback m_Callback;
	protected Texture m_DefaultTexture;
	protected GameObject m_LoadingImage;

	public ImageToDownload(GameObject target, string url, UtilityWWW.Callback callback = null, Texture defaultTexture = null)
	{
		m_Target = target;
		m_sUrl = url;
		m_Callback = callback;
		m_DefaultTexture = defaultTexture;

		SpawnPool pool = GetLoadingObjPool();
		if (pool != null && target != null)
		{
			m_LoadingImage = pool.Spawn();
			m_LoadingImage.transform.parent = target.transform.parent;
			m_LoadingImage.transform.localPosition = target.transform.localPosition;
		}
	}

	public static SpawnPool GetLoadingObjPool()
	{
		SpawnPool pool;
		return PoolManager.Pools.TryGetValue(LOADING_POOL_NAME, out pool) ? pool : null;
	}

	public GameObject GetLoadingImage()
	{
		return m_LoadingImage;
	}

	public string GetUrl()
	{
		return m_sUrl;
	}

	public void OnLoaded(Texture texture)
	{
		if (texture == null)
		{
			texture = m_DefaultTexture;
		}
		if (m_Target != null && m_Target.renderer != null && texture != null)
		{
			m_Target.renderer.material.mainTexture = texture;
		}
		if (m_Callback != null)
		{
			m_Callback(this);
		}
		if (m_LoadingImage != null)
		{
			GetLoadingObjPool().Despawn(m_LoadingImage);
			m_LoadingImage = null;
		}
	}
}
