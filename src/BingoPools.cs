/*
 * Resets pooled gameplay objects at round start and clears them at the end. Pools fetched by name
 * through TryGetValue are skipped when absent, while the tap-image pool is fetched once, cached
 * and only trimmed with ClearExcess. ResetPools also resets the money pool and despawns the
 * image-loading placeholders.
 */
using UnityEngine;

public class BingoPools : IBingoHandler
{
    protected SpawnPool m_pTapPool;

    public void Init()
    {
        ResetPools();
    }

    public void Deinit()
    {
        SpawnPool pool = null;
        
        InfoAnimation.Reset();
        
        ClearTapImages();

        if (PoolManager.Pools.TryGetValue("MiniNumbersPool", out pool))
        {
            pool.Clear();
        }

        if (PoolManager.Pools.TryGetValue(GoldBonus.POOL_NAME, out pool))
        {
            pool.Clear();
        }
    }

    public SpawnPool GetTapPool()
    {
        if (m_pTapPool == null)
        {
            m_pTapPool = PoolManager.Pools.GetPool("TapImagesPool");
        }

        return m_pTapPool;
    }
	
    protected void ResetPools()
    {
        SpawnPool pool = null;

        if (PoolManager.Pools.TryGetValue("MiniNumbersPool", out pool))
        {
            pool.Reset();
        }

        if (PoolManager.Pools.TryGetValue(GoldBonus.POOL_NAME, out pool))
        {
            pool.Reset();
        }

        InfoAnimation.Reset();
        
		BonusItem.GetMoneyPool().Reset();

        if (ImageToDownload.GetLoadingObjPool() != null)
            ImageToDownload.GetLoadingObjPool().DespawnAll();
        
        ClearTapImages();
    }

    /// <summary>
    /// Trims only when the tap pool exists.
    /// </summary>
    protected void ClearTapImages()
    {
        if (GetTapPool() != null)
        {
            GetTapPool().ClearExcess();
        }
    }
}
