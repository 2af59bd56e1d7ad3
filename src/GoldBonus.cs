/*
 * Specialises the flying-icon animation for a gold reward. It keeps the gold amount for callers,
 * uses faster position and scale curves, and runs a pooled particle from "StarsPool" alongside the
 * icon. Animate spawns the particle at the icon and plays its first animation. Deinit plays its
 * second animation where the icon ended and releases the particle after that animation's duration,
 * before the base class releases the icon.
 */
using UnityEngine;

/// <summary>
/// Handles bonus item animation.
/// </summary>
public class GoldBonus : BonusItem
{
    protected PackedSprite  m_ParticleReference ;
    protected PackedSprite  m_ParticleObj ;
    protected int           m_iGoldAmount ;

    public GoldBonus( GameObject objectReference, BonusItemDelegate endCallback, PackedSprite particleReference, int iGoldAmount ) : base( objectReference, endCallback )
    {
        m_ParticleReference = particleReference;
        m_iGoldAmount       = iGoldAmount ;
    }

	public static string POOL_NAME = "StarsPool";

    public override void Animate()
    {
        base.Animate();
		
		// base.Animate spawns the icon first, so its position is available for placing the
		// particle.
		GameObject particleGameObj = PoolManager.Pools[POOL_NAME].Spawn();
		
		if(particleGameObj != null)
		{
			m_ParticleObj = particleGameObj.GetComponent<PackedSprite>();
			m_ParticleObj.Hide( false );
			// The particle is parented under GamePlayMenu's instance rather than the icon, so it
			// stays when the icon is despawned.
			m_ParticleObj.transform.parent = GamePlayMenu.GetInstance().transform ;
			m_ParticleObj.transform.position = m_AnimObject.transform.position;
			m_ParticleObj.PlayAnim( 0 );
		}
    }
	
    protected override void DoPositionAnim( Vector3 vInitPos, Vector3 vFinalPos )
    {
        AnimatePosition.Do( m_AnimObject,
                            EZAnimation.ANIM_MODE.FromTo,
                            vInitPos,
                            vFinalPos,
                            new EZAnimation.Interpolator( EZAnimation.circIn ),
                            0.6f,
                            0, null, OnAnimEnd);
    }

    protected override void DoScaleAnim()
    {
        AnimateScale.Do( m_AnimObject,
                            EZAnimation.ANIM_MODE.By,
                            Vector3.zero,
                            Vector3.one,
                            new EZAnimation.Interpolator( EZAnimation.circIn ),
                            0.3f,
                            0, null, null );

        // A second scale animation is started on the same object, with its own start, end and
        // timing values.
        AnimateScale.Do( m_AnimObject,
                            EZAnimation.ANIM_MODE.By,
                            Vector3.one,
                            Vector3.zero,
                            new EZAnimation.Interpolator( EZAnimation.circInOut ),
                            0.2f,
                            0.5f, null, null );
    }

	public override void Deinit()
	{
        if( m_ParticleObj != null && m_AnimObject != null )
        {
            m_ParticleObj.Hide( false );
            m_ParticleObj.transform.position = m_AnimObject.transform.position;
            m_ParticleObj.PlayAnim( 1 );
            // Without a current animation, the particle is not despawned here.
            if(m_ParticleObj.GetCurAnim() != null)
            {
                PoolManager.Pools[POOL_NAME].Despawn( m_ParticleObj.gameObject, m_ParticleObj.GetCurAnim().GetDuration() );
            }
        }

		// Runs last because the particle step above reads the icon's position before the base
		// class despawns the icon.
		base.Deinit();
	}

    public int GetGoldAmount()
    {
        return m_iGoldAmount;
    }
}
