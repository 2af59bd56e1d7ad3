/*
 * Flies a pooled icon from a start point to an end point beside a reference object, then reports
 * completion and returns the icon to its pool. A caller first sets the path, either directly in
 * local coordinates or from two objects whose world positions are converted into the reference's
 * parent space. Animate then spawns the icon and starts a scale animation and a position
 * animation. The end of the position animation drives OnAnimEnd, the callback and Deinit, and
 * subclasses can swap the spawned object and the animation curves.
 */
using UnityEngine;

/// <summary>
/// Handles bonus item animation.
/// </summary>
public class BonusItem
{
	protected GameObject 	m_ObjectReference ;
    protected GameObject 	m_AnimObject ;
    protected BonusItemDelegate m_EndCallback ;

    protected Vector3 		m_vInitPos 	= Vector3.zero ;
    protected Vector3 		m_vFinalPos = Vector3.zero ;

	// pool
	static protected SpawnPool m_pMoneyPool ;

    public BonusItem( GameObject objectReference )
    {
        m_ObjectReference   = objectReference ;
        m_EndCallback 		= null;
    }
    public BonusItem( GameObject objectReference, BonusItemDelegate endCallback )
    {
        m_ObjectReference   = objectReference ;
        m_EndCallback       = endCallback;
    }

	static public SpawnPool GetMoneyPool()
	{
	    // The pool is looked up once by name and cached in a static shared by every instance.
	    if(m_pMoneyPool == null)
	    {
	        m_pMoneyPool = PoolManager.Pools.GetPool<SpawnPool>( "MoneyIconsPool" );
	    }
	
	    return m_pMoneyPool ;
	}
	
    public void SetAnimPath( Vector3 vInitPos, Vector3 vFinalPos )
    {
        m_vInitPos = vInitPos ;
        m_vFinalPos = vFinalPos ;
    }
    public void SetAnimPath( GameObject startObj, GameObject destObj )
    {
        Vector3 vInitPos = new Vector3();
        Vector3 vFinalPos = new Vector3();
        CalcAnimPath( startObj, destObj, ref vInitPos, ref vFinalPos );

        SetAnimPath( vInitPos, vFinalPos );
    }
    public void CalcAnimPath( GameObject startObj, GameObject destObj, ref Vector3 vInitPos, ref Vector3 vFinalPos )
    {
        vInitPos  = startObj.transform.position ;
        vFinalPos = destObj.transform.position ;

        // Calc position (local)
        Transform parent = m_ObjectReference.transform.parent;
        // Both points are converted into the reference's parent space because the icon is parented
        // there and moved by local position; the reference therefore needs a parent.
        vInitPos    = parent.InverseTransformPoint( vInitPos );
        vFinalPos   = parent.InverseTransformPoint( vFinalPos );
    }
    public virtual void Animate()
    {
        // Two zero vectors count as an unset path, so a path whose both ends are exactly the local
        // origin is refused.
        if( m_vInitPos == Vector3.zero && m_vFinalPos == Vector3.zero )
        {
            Debug.LogWarning( "no animation path defined. use SetAnimPath." );
            return ;
        }

		m_AnimObject = GetObjectToAnim();
        // Copying parent, scale and local position makes the spawned icon start out matching the
        // reference object before the animations move it.
        m_AnimObject.transform.parent = m_ObjectReference.transform.parent ;
        m_AnimObject.transform.localScale = m_ObjectReference.transform.localScale ;
        m_AnimObject.transform.localPosition = m_ObjectReference.transform.localPosition ;

        DoScaleAnim( );
        DoPositionAnim( );
    }

    public virtual void AnimateEarnBonus( Vector3 vInitPos, Vector3 vFinalPos )
    {
        SetAnimPath( vInitPos, vFinalPos );
        Animate();
    }

    public void AnimateEarnBonus( GameObject startObj, GameObject destObj )
    {
        SetAnimPath( startObj, destObj );
        Animate();
    }
    public void AnimateEarnBonus( GameObject destObj )
    {
        AnimateEarnBonus( m_ObjectReference, destObj );
    }

	protected virtual GameObject GetObjectToAnim()
	{
		return GetMoneyPool().Spawn();
	}
	
	public virtual void Deinit()
	{
		GetMoneyPool().Despawn( m_AnimObject );
	}

    protected virtual void OnAnimEnd( EZAnimation anim )
    {
        if( m_EndCallback != null )
        {
            // The callback runs before Deinit so it can still reach the animated object before
            // that object goes back to the pool.
            m_EndCallback( this );
        }
        Deinit();
    }

    protected virtual void DoPositionAnim()
    {
        Vector3 vInitPos = m_vInitPos;
        Vector3 vFinalPos = m_vFinalPos;

        // Both ends are moved by -0.5 on local z, so the icon sits at a different depth from the
        // reference.
        vInitPos.z += -0.5f ;
        vFinalPos.z += -0.5f ;

        m_AnimObject.transform.localPosition = vInitPos;

        DoPositionAnim( vInitPos, vFinalPos );
    }

    protected virtual void DoPositionAnim( Vector3 vInitPos, Vector3 vFinalPos )
    {
        // Only this animation is given OnAnimEnd, so its completion, not the scale animation's,
        // ends the item.
        AnimatePosition.Do( m_AnimObject,
                            EZAnimation.ANIM_MODE.FromTo,
                            vInitPos,
                            vFinalPos,
                            new EZAnimation.Interpolator( EZAnimation.cubicInOut ),
                            1,
                            1, null, OnAnimEnd);
    }

    protected virtual void DoScaleAnim()
    {
        AnimateScale.Do( m_AnimObject,
                            EZAnimation.ANIM_MODE.By,
                            Vector3.zero,
                            Vector3.one,
                            new EZAnimation.Interpolator( EZAnimation.elasticOut ),
                            1.5f,
                            0, null, null );
    }
}
