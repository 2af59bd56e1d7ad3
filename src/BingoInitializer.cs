/*
 * Runs the startup sequence on a persistent object: a short wait, a subclass hook, then an
 * asynchronous scene load that reports progress until it is done. BingoInitializer fills the
 * hooks. It holds the load behind the splash screen until the close callback fires, applies the
 * saved language, and animates a localized loading label while the scene loads.
 */
using UnityEngine;
using System.Collections;

public abstract class InitializerBase : MonoBehaviour
{
    protected AsyncOperation m_Loader ;
    public string m_sceneToLoad = "scene name" ;
    protected abstract object m_yieldValue { get; }
    protected virtual IEnumerator Start()
    {
        // Keeping the object alive across the load lets this coroutine reach OnLoadEnd after the
        // new scene replaces the current one.
        DontDestroyOnLoad( this );
        yield return new WaitForSeconds( 0.5f );
        yield return StartCoroutine( OnLoadStart() );
        yield return StartCoroutine( LoadLevelWithProgress() );
    }

    protected IEnumerator LoadLevelWithProgress()
    {
        m_Loader = Application.LoadLevelAsync( m_sceneToLoad );
        while( !m_Loader.isDone )
        {
            OnLoading( m_Loader.progress );
            // The subclass decides how often progress is polled; BingoInitializer returns a fresh
            // 0.25-second wait each time.
            yield return m_yieldValue ;
        }
        OnLoadEnd();
    }

    protected abstract IEnumerator OnLoadStart();
    protected abstract void OnLoading( float fProgress );
    protected abstract void OnLoadEnd();
}

public class BingoInitializer : InitializerBase
{
    public GameObject       m_Content ;
    public SplashScreen     splashScreen ;

    public SpriteText       m_LabelLoading ;

    protected string    m_sLoadingText ;
    protected int       m_iCount = 0 ;
    protected bool      m_IsAtSplashScreen = true ;

    protected override object m_yieldValue
    {
        get
        {
            return new WaitForSeconds( 0.25f );
        }
    }


    protected override IEnumerator OnLoadStart()
    {
        splashScreen.Open( OnSplashScreenEnd );
        // OnSplashScreenEnd clears this flag, so the language and label are set only after the
        // splash screen has finished.
        while( m_IsAtSplashScreen )
        {
            yield return null;
        }
        Lokaki.SetCurrentLanguage( BingoSaveList.GetLanguage() );
        m_sLoadingText = Lokaki.GetText( 165 );
        m_LabelLoading.Text = m_sLoadingText ;
        yield return new WaitForSeconds( 0.5f );
    }
    protected override void OnLoading( float fProgress )
    {
        if( m_LabelLoading != null )
        {
            // The counter grows on every poll, and modulo 4 gives zero to three trailing dots; for
            // example, the 5th call shows one dot.
            m_LabelLoading.Text = m_sLoadingText + new string( '.', (++m_iCount) % 4 );
        }
    }
    protected override void OnLoadEnd() { }

    protected void OnSplashScreenEnd()
    {
        m_IsAtSplashScreen = false ;
        Destroy( splashScreen.gameObject );
    }
}
