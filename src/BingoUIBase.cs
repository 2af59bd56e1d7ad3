/*
 * Common base for bingo UI: on Start it registers with Lokaki, calls InitLabels so subclasses fill
 * their text, and looks up the shared GuiController once for all instances.
 */
using UnityEngine;

public class BingoUIBase : MonoBehaviour, ILokakiPanel
{
    protected static GuiController guiController;

    public static UnityEngine.Vector3 vHidePosition = new UnityEngine.Vector3(0, 0, 50);

	protected virtual void Start()
	{
        Lokaki.AddPanel(this);
        
        InitLabels();

        if (guiController == null)
        {
            guiController = UtilityScript.SafeGetComponent<GuiController>("GuiController");
        }
	}

    public virtual void InitLabels()
    {
        // subclasses shoud override this method
    }
}
