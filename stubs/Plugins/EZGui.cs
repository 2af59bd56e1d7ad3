// Stand-in for the EZ GUI / SpriteManager 2 add-on (widgets, panels, scroll lists): holds state, draws nothing.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public interface IUIObject
{
	GameObject gameObject { get; }
}

public interface IUIContainer : IUIObject
{
}

public interface IUIListObject : IUIObject
{
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public struct POINTER_INFO
{
	public enum INPUT_EVENT { NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG }

	public INPUT_EVENT evt;
	public Vector3 origPos;
	public Vector3 inputDelta;
	public float timeSinceTap;
}

public struct Rect3D
{
	private Vector3 m_vTopLeft;
	private Vector3 m_vTopRight;
	private Vector3 m_vBottomLeft;

	public Vector3 topLeft { get { return m_vTopLeft; } }
	public Vector3 topRight { get { return m_vTopRight; } }
	public Vector3 bottomLeft { get { return m_vBottomLeft; } }
}

public interface ISpriteMesh
{
	SpriteRoot sprite { get; }
}

public class UVAnimation
{
	/// <summary>
	/// Here every animation lasts this one settable time, 0.5 seconds unless a scene changes it.
	/// The add-on's animation instead keeps frames and a frame rate and works out its duration from
	/// them.
	/// </summary>
	public float m_fDuration = 0.5f;

	public float GetDuration()
	{
		return m_fDuration;
	}
}

public class TextureAnim
{
}

//------------------------------------------------------------------------------------
// Sprites
public abstract class SpriteRoot : MonoBehaviour, ISpriteMesh
{
	public Color color = Color.white;
	public float width = 1f;
	public float height = 1f;
	[SerializeField] protected bool m_bHidden;
	[SerializeField] protected bool m_bClipped;
	protected Rect3D m_ClippingRect;

	public ISpriteMesh spriteMesh { get { return this; } }
	SpriteRoot ISpriteMesh.sprite { get { return this; } }

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public virtual void Hide(bool tf)
	{
		m_bHidden = tf;
	}

	public bool IsHidden()
	{
		return m_bHidden;
	}

	public virtual Rect3D ClippingRect
	{
		get { return m_ClippingRect; }
		set { m_ClippingRect = value; m_bClipped = true; }
	}

	public virtual void Unclip()
	{
		m_bClipped = false;
	}

	public Vector2 GetSize()
	{
		return new Vector2(width, height);
	}
}

public abstract class SpriteBase : SpriteRoot
{
}

public abstract class AutoSpriteBase : SpriteBase
{
	public UVAnimation[] animations = new UVAnimation[0];
	[SerializeField] protected int m_iState;
	protected UVAnimation m_CurAnim;

	public UVAnimation GetCurAnim()
	{
		return m_CurAnim;
	}

	public void PlayAnim(int index)
	{
		// an animation the scene did not set up still plays for its default duration
		m_CurAnim = (index >= 0 && index < animations.Length && animations[index] != null) ? animations[index] : new UVAnimation();
	}

	public void SetState(int index)
	{
		m_iState = index;
	}
}

public class PackedSprite : AutoSpriteBase
{
}

//------------------------------------------------------------------------------------
// Controls
public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public SpriteText spriteText;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	[SerializeField] protected string m_sText = "";
	protected EZInputDelegate m_InputDel;

	public virtual string Text
	{
		get { return m_sText; }
		set
		{
			m_sText = value;
			SpriteText.ShowOn(this, spriteText, value);
		}
	}

	public virtual void AddInputDelegate(EZInputDelegate del)
	{
		m_InputDel += del;
	}

	public virtual void RemoveInputDelegate(EZInputDelegate del)
	{
		m_InputDel -= del;
	}

	// what the UIManager does when the pointer acts on this control
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (m_InputDel != null)
		{
			m_InputDel(ref ptr);
		}
	}
}

public abstract class ControlBase : MonoBehaviour, IUIObject
{
	public SpriteText spriteText;
	[SerializeField] protected string m_sText = "";

	public virtual string Text
	{
		get { return m_sText; }
		set
		{
			m_sText = value;
			SpriteText.ShowOn(this, spriteText, value);
		}
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	[SerializeField] protected CONTROL_STATE m_CtrlState = CONTROL_STATE.NORMAL;

	public CONTROL_STATE controlState { get { return m_CtrlState; } }

	public virtual void SetControlState(CONTROL_STATE s)
	{
		m_CtrlState = s;
	}
}

public class UIBtnChangePanel : UIButton
{
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public TextureAnim[] states = new TextureAnim[0];
	[SerializeField] protected int m_iStateNum;

	public int StateNum { get { return m_iStateNum; } }

	public virtual void SetToggleState(int s)
	{
		m_iStateNum = s;
	}

	// a tap moves the toggle to its next state (round its states), then calls the method set for it
	public override void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SetToggleState((m_iStateNum + 1) % Mathf.Max(1, states.Length));
			if (scriptWithMethodToInvoke != null)
			{
				scriptWithMethodToInvoke.Invoke(methodToInvoke, 0f);
			}
		}
		base.OnInput(ref ptr);
	}
}

public class UIRadioBtn : AutoSpriteControlBase
{
	[SerializeField] protected bool m_bValue;

	// the radio group is the set of radio buttons under the same parent
	public virtual bool Value
	{
		get { return m_bValue; }
		set
		{
			m_bValue = value;
			Transform pParent = transform.parent;
			if (!value || pParent == null)
			{
				return;
			}
			for (int i = 0; i < pParent.childCount; ++i)
			{
				UIRadioBtn pOther = pParent.GetChild(i).gameObject.GetComponent<UIRadioBtn>();
				if (pOther != null && pOther != this)
				{
					pOther.m_bValue = false;
				}
			}
		}
	}
}

public class UIPanelTab : UIRadioBtn
{
}

public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos { Upper_Left, Upper_Center, Upper_Right, Middle_Left, Middle_Center, Middle_Right, Lower_Left, Lower_Center, Lower_Right }
	public enum Alignment_Type { Left, Center, Right }

	static readonly Regex s_ColorTag = new Regex(@"\[#[0-9A-Fa-f]{6,8}\]");

	// a control's text goes to its label: the one set, else the first under it
	internal static void ShowOn(Component pControl, SpriteText pLabel, string sText)
	{
		SpriteText pText = pLabel != null ? pLabel : pControl.GetComponentInChildren<SpriteText>();
		if (pText != null)
		{
			pText.Text = sText;
		}
	}

	public Color color = Color.white;
	public float characterSize = 1f;
	public Anchor_Pos anchor = Anchor_Pos.Upper_Left;
	public Alignment_Type alignment = Alignment_Type.Left;
	[SerializeField] protected string m_sText = "";
	[SerializeField] protected bool m_bClipped;
	protected Rect3D m_ClippingRect;

	public string Text
	{
		get { return m_sText; }
		set { m_sText = value ?? ""; }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	// width: longest line (colour tags stripped) at 0.6 character size per glyph; height: one character size per line
	public Vector2 GetSize()
	{
		string[] vLines = s_ColorTag.Replace(m_sText, "").Split('\n');
		int iLongest = 0;
		foreach (string sLine in vLines)
		{
			iLongest = System.Math.Max(iLongest, sLine.Length);
		}
		return new Vector2(iLongest * characterSize * 0.6f, vLines.Length * characterSize);
	}

	public Rect3D ClippingRect
	{
		get { return m_ClippingRect; }
		set { m_ClippingRect = value; m_bClipped = true; }
	}

	public void Unclip()
	{
		m_bClipped = false;
	}
}

//------------------------------------------------------------------------------------
// Panels
public abstract class UIPanelBase : MonoBehaviour, IUIContainer
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	protected TransitionCompleteDelegate m_TempTransDel;
	protected EZTransition m_BringInTrans;
	protected EZTransition m_DismissTrans;

	public void AddTempTransitionDelegate(TransitionCompleteDelegate del)
	{
		m_TempTransDel += del;
	}

	public virtual void OnInput(POINTER_INFO ptr)
	{
	}

	// bring in: activate and run the bring-in transition; dismiss: run the dismiss transition, then deactivate
	public EZTransition StartTransition(bool bBringIn)
	{
		if (m_BringInTrans == null)
		{
			m_BringInTrans = new EZTransition(this);
			m_DismissTrans = new EZTransition(this);
		}
		(bBringIn ? m_DismissTrans : m_BringInTrans).Stop();
		if (bBringIn)
		{
			gameObject.SetActiveRecursively(true);
		}
		EZTransition pTrans = bBringIn ? m_BringInTrans : m_DismissTrans;
		pTrans.Start();
		return pTrans;
	}

	internal void OnTransitionEnd(EZTransition transition)
	{
		TransitionCompleteDelegate del = m_TempTransDel;
		m_TempTransDel = null;
		if (del != null)
		{
			del(this, transition);
		}
		if (transition == m_DismissTrans && this != null)
		{
			gameObject.SetActiveRecursively(false);
		}
	}
}

public class UIPanel : UIPanelBase
{
}

public class UIPanelManager : MonoBehaviour, IUIContainer
{
	public enum MENU_DIRECTION { Auto, Forwards, Backwards, None }

	protected UIPanelBase m_CurPanel;
	protected EZTransition m_CurTrans;
	protected EZTransition m_PrevTrans;

	public UIPanelBase CurrentPanel { get { return m_CurPanel; } }

	public EZTransition GetCurrentTransition()
	{
		return m_CurTrans;
	}

	public EZTransition GetPreviousTransition()
	{
		return m_PrevTrans;
	}

	public void BringIn(string panelName)
	{
		UIPanelBase pPanel = FindPanel(transform, panelName);
		if (pPanel != null)
		{
			BringIn(pPanel);
		}
	}

	public void BringIn(UIPanelBase panel)
	{
		if (panel == null || (panel == m_CurPanel && panel.gameObject.active))
		{
			return;
		}
		m_PrevTrans = (m_CurPanel != null && m_CurPanel != panel) ? m_CurPanel.StartTransition(false) : null;
		m_CurPanel = panel;
		m_CurTrans = panel.StartTransition(true);
	}

	public void BringInImmediate(UIPanelBase panel)
	{
		BringIn(panel);
		if (m_PrevTrans != null)
		{
			m_PrevTrans.End();
		}
		if (m_CurTrans != null)
		{
			m_CurTrans.End();
		}
	}

	public void Dismiss(MENU_DIRECTION dir)
	{
		if (m_CurPanel == null)
		{
			return;
		}
		m_PrevTrans = m_CurPanel.StartTransition(false);
		m_CurTrans = null;
		m_CurPanel = null;
	}

	// the panels are the UIPanelBase components below this manager, found by their object's name
	protected static UIPanelBase FindPanel(Transform pRoot, string sName)
	{
		for (int i = 0; i < pRoot.childCount; ++i)
		{
			GameObject pChild = pRoot.GetChild(i).gameObject;
			UIPanelBase pPanel = pChild.GetComponent<UIPanelBase>();
			if (pPanel == null || pChild.name != sName)
			{
				pPanel = FindPanel(pChild.transform, sName);
			}
			if (pPanel != null)
			{
				return pPanel;
			}
		}
		return null;
	}
}

/// <summary>
/// Only the flag is kept here. The add-on's manager polls the pointers every frame and passes a
/// POINTER_INFO to the control under them, but nothing here dispatches input, so a control sees
/// input only through a direct OnInput call.
/// </summary>
public class UIManager : MonoBehaviour
{
	public bool blockInput;
}

// Lays out its children again when a child's size changed; with nothing drawn there is no layout to keep.
public class UIContainer : MonoBehaviour
{
	public void UpdatePosition()
	{
	}
}

//------------------------------------------------------------------------------------
// Lists
public class UIListItemContainer : ControlBase, IUIListObject, IUIContainer
{
	protected List<GameObject> m_Children = new List<GameObject>();

	// bReparent: also move the child under this container
	public void AddChild(GameObject go, bool bReparent)
	{
		if (!m_Children.Contains(go))
		{
			m_Children.Add(go);
		}
		if (bReparent)
		{
			go.transform.parent = transform;
		}
	}

	public void RemoveChild(GameObject go)
	{
		m_Children.Remove(go);
	}
}

public class UIScrollList : MonoBehaviour, IUIObject
{
	public bool m_bAutoScroll;
	protected List<GameObject> m_Items = new List<GameObject>();
	[SerializeField] protected float m_fScrollPos;
	protected EZAnimation m_ScrollAnim;

	public float ScrollPosition
	{
		get { return m_fScrollPos; }
		set { m_fScrollPos = Mathf.Clamp01(value); }
	}

	public void ScrollListTo(float pos)
	{
		StopScroll();
		ScrollPosition = pos;
	}

	public void ScrollListTo(float pos, float scrollTime, EZAnimation.EASING_TYPE easing)
	{
		StopScroll();
		m_ScrollAnim = AnimateScroll.Do(this, Mathf.Clamp01(pos), EZAnimation.GetInterpolator(easing), scrollTime);
	}

	public void ScrollToNextItem(float scrollTime, EZAnimation.EASING_TYPE easing)
	{
		if (m_Items.Count > 1)
		{
			ScrollListTo(m_fScrollPos + 1f / (m_Items.Count - 1), scrollTime, easing);
		}
	}

	public void ScrollToPrevItem(float scrollTime, EZAnimation.EASING_TYPE easing)
	{
		if (m_Items.Count > 1)
		{
			ScrollListTo(m_fScrollPos - 1f / (m_Items.Count - 1), scrollTime, easing);
		}
	}

	public void AddItem(IUIListObject item)
	{
		AddItem(item.gameObject);
	}

	public void AddItem(GameObject itemGO)
	{
		m_Items.Remove(itemGO);
		m_Items.Add(itemGO);
		itemGO.transform.parent = transform;
		itemGO.SetActiveRecursively(gameObject.active);
		if (m_bAutoScroll)
		{
			ScrollListTo(1f);
		}
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		if (item != null && m_Items.Remove(item.gameObject))
		{
			Release(item.gameObject, destroy);
		}
	}

	public void ClearList(bool destroy)
	{
		List<GameObject> vItems = m_Items;
		m_Items = new List<GameObject>();
		foreach (GameObject go in vItems)
		{
			Release(go, destroy);
		}
		ScrollListTo(0f);
	}

	protected void Release(GameObject go, bool destroy)
	{
		if (go == null)
		{
			return;
		}
		if (destroy)
		{
			Object.Destroy(go);
			return;
		}
		go.transform.parent = null;
		go.SetActiveRecursively(false);
	}

	protected void StopScroll()
	{
		if (m_ScrollAnim != null)
		{
			m_ScrollAnim.Stop();
			m_ScrollAnim = null;
		}
	}
}
