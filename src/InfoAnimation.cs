/*
 * Shows short floating texts taken from a pool. InfoAnimationConfig carries the text, character
 * size, start and end colours, start and end positions, duration and delay. Show spawns a
 * SpriteText from the "TextAnimatorPool" pool, bounces it from the start to the end position and,
 * if the colours differ, fades between them. When the move finishes, OnCompleted fades the text to
 * transparent and returns it to the pool. The pool is looked up once and cached in a static field,
 * and Reset despawns every text and trims surplus instances.
 */
using UnityEngine;

public class InfoAnimationConfig
{
	public float	fTime;
	public float	fDelay;
	public float	fCharSize;
	
	public string	sText;
	
	public	Color	pColorBegin;
	public	Color	pColorEnd;
	
	public	Vector3	pStartPosition;
	public	Vector3	pFinalPosition;

	/// <summary>
	/// Defaults: no delay, yellow fading to red, moving from the origin to 0.35 below it on y, with
	/// an empty text.
	/// </summary>
	public	InfoAnimationConfig()
	{
		fTime  = 1.0f;
		fDelay = 0.0f;
		
		sText  = string.Empty;
		
		fCharSize = 0.6f;
		
		pColorBegin = Color.yellow;
		pColorEnd = Color.red;
		
		pFinalPosition = new Vector3 (0.0f, -0.35f, 0.0f);
		
		pStartPosition = new Vector3 (0.0f, 0.0f, 0.0f);
		
	}
	
	public InfoAnimationConfig(float _fTime, float _fDelay, float _fCharSize, string	_sText, 
		Color _pColorBegin, Color _pColorEnd,
		Vector3 _pStartPosition, Vector3 _pFinalPosition)
	{
		fTime	= _fTime;
		fDelay	= _fDelay;
		
		sText	= _sText;
		
		fCharSize = _fCharSize;
		
		pColorBegin	= _pColorBegin;
		pColorEnd	= _pColorEnd;
		
		pStartPosition = _pStartPosition;
		pFinalPosition = _pFinalPosition;
	}
}
public class InfoAnimation
{
	protected static SpawnPool m_TextsPool;
	public InfoAnimation()
	{
		
	}
	
	public static void Start()
	{
		
	}
	
	public static void Reset()
	{
		if( m_TextsPool != null )
		{
			m_TextsPool.DespawnAll();
			m_TextsPool.ClearExcess(false);
		}
	}
	
	public static SpriteText GetAnimator()
	{
		if( m_TextsPool == null )
		{
			// The lookup runs only while the cache is null, so a missing pool logs a warning and
			// returns null, and each later call tries again.
			if( PoolManager.Pools.TryGetValue("TextAnimatorPool", out m_TextsPool) == false)
			{
				Debug.LogWarning("Please create a TextAnimatorPool in scene!");
				return null;
			}	
		}
	
		return m_TextsPool.Spawn<SpriteText>();
	}
	
	public static SpriteText Show(InfoAnimationConfig pConfig)
	{
		SpriteText pText = GetAnimator();
		
		// A null from GetAnimator is passed on to the caller, and nothing is shown.
		if( pText == null )
		{
			Debug.LogWarning("Increase the TextAnimatorPool max capacity!");
			return null;
		}
		
		Show (pText, pConfig);
		
		return pText;
	}
	
	public static void Show(SpriteText pText, InfoAnimationConfig pConfig)
	{
		
		pText.renderer.enabled = true;	
		pText.Text = pConfig.sText;
		pText.SetCharacterSize(pConfig.fCharSize);
		
		// OnCompleted is the completion callback of this position animation, so the fade-out and
		// despawn start only after the move ends.
		AnimatePosition.Do(pText.gameObject, EZAnimation.ANIM_MODE.FromTo, pConfig.pStartPosition, pConfig.pFinalPosition,  EZAnimation.bounceOut, pConfig.fTime, pConfig.fDelay, null, OnCompleted);
		
		// When both colours are equal, no colour animation runs and the text keeps its current
		// colour.
		if( pConfig.pColorBegin != pConfig.pColorEnd )
		{
			FadeText.Do(pText, EZAnimation.ANIM_MODE.FromTo, pConfig.pColorBegin, pConfig.pColorEnd, EZAnimation.linear, pConfig.fTime, pConfig.fDelay, null, null);	
		}
	}
	
	protected static void OnCompleted(EZAnimation anim)
	{
		// The subject of the position animation is the text's GameObject, so the SpriteText is
		// found on it or on its children.
		SpriteText	pText = ((GameObject)anim.GetSubject()).GetComponentInChildren<SpriteText>();
		
		if( pText == null )
			return;
		
			Color	pColorBegin = pText.color;
			Color	pColorEnd = pText.color;
			
			pColorEnd.a = 0.0f;
			
			FadeText.Do(pText, EZAnimation.ANIM_MODE.FromTo, pColorBegin, pColorEnd, EZAnimation.linear, 0.5f, 0.0f, null, null);
			
			// The despawn delay of 0.6 is longer than the 0.5 fade above, so the text finishes
			// fading before it goes back to the pool.
			m_TextsPool.Despawn( pText.gameObject, 0.6f );
	}
}
