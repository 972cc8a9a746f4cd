// Stands in for the EZ GUI kit: the pointer event, the control interfaces and the controls
// (ControlBase, AutoSpriteControlBase, UIButton, UIActionBtn, UIRadioBtn, UIStateToggleBtn, UISlider,
// UITextField). Controls keep their state; a pointer event runs the input delegates, then a tap calls
// methodToInvoke on scriptWithMethodToInvoke.
using System;
using System.Reflection;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		NO_CHANGE, PRESS, RELEASE, TAP, MOVE, MOVE_OFF, RELEASE_OFF, DRAG,
		RIGHT_PRESS, RIGHT_TAP, RIGHT_DRAG, HOVER
	}

	public INPUT_EVENT evt;
	public bool active;
	public Camera camera;
	public Vector3 devicePos;
	public Vector3 origPos;
	public Vector3 inputDelta;
	public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);
public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject : IUseCamera
{
	GameObject gameObject { get; }
	Transform transform { get; }
	bool controlIsEnabled { get; set; }
	void OnInput(ref POINTER_INFO ptr);
}

public interface IUIListObject : IUIObject
{
}

internal static class ControlInvoker
{
	// Calls the named method, public or not, on the script, as EZ GUI does when a control is tapped.
	public static void Invoke(MonoBehaviour script, string methodName)
	{
		if (script == null || string.IsNullOrEmpty(methodName))
			return;
		for (Type t = script.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(script, null);
				return;
			}
		}
		Debug.LogError("Trying to invoke method " + methodName + " on " + script.GetType().Name + ": no such method.");
	}
}

public abstract class ControlBase : MonoBehaviour, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	protected bool deleted;
	protected bool m_controlIsEnabled = true;
	protected EZInputDelegate inputDelegate;
	protected Camera renderCamera;

	public abstract string[] States { get; }
	public abstract EZTransitionList GetTransitions(int index);
	public abstract EZTransitionList[] Transitions { get; set; }

	public virtual void Start()
	{
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public virtual Camera RenderCamera
	{
		get { return renderCamera; }
		set { renderCamera = value; }
	}

	public virtual void SetCamera(Camera c)
	{
		renderCamera = c;
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (deleted || !m_controlIsEnabled)
			return;
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
			ControlInvoker.Invoke(scriptWithMethodToInvoke, methodToInvoke);
	}

	public virtual void OnDestroy()
	{
		deleted = true;
	}
}

public abstract class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
	public SpriteText spriteText;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	protected string m_text = "";
	protected bool m_controlIsEnabled = true;
	protected EZInputDelegate inputDelegate;
	protected EZValueChangedDelegate changeDelegate;

	// The game's copy of EZ GUI named the control's object this way too.
	public GameObject GameObject
	{
		get { return gameObject; }
	}

	public virtual string Text
	{
		get { return spriteText != null ? spriteText.Text : m_text; }
		set
		{
			m_text = value ?? "";
			if (spriteText != null)
				spriteText.Text = m_text;
		}
	}

	public virtual bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set { m_controlIsEnabled = value; }
	}

	public override void SetCamera(Camera c)
	{
		base.SetCamera(c);
		if (spriteText != null)
			spriteText.SetCamera(c);
	}

	public override void Hide(bool tf)
	{
		base.Hide(tf);
		if (spriteText != null)
			spriteText.Hide(tf);
	}

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegate += del;
	}

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate += del;
	}

	public void RemoveValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate -= del;
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!m_controlIsEnabled || IsHidden())
			return;
		if (inputDelegate != null)
			inputDelegate(ref ptr);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && m_controlIsEnabled)
		{
			OnTap();
			ControlInvoker.Invoke(scriptWithMethodToInvoke, methodToInvoke);
		}
	}

	// What the control does of its own when tapped, before methodToInvoke is called.
	protected abstract void OnTap();

	protected void FireValueChanged()
	{
		if (changeDelegate != null)
			changeDelegate(this);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	protected CONTROL_STATE m_ctrlState;

	public void SetControlState(CONTROL_STATE s)
	{
		m_ctrlState = s;
	}

	public override bool controlIsEnabled
	{
		get { return m_controlIsEnabled; }
		set
		{
			m_controlIsEnabled = value;
			m_ctrlState = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED;
		}
	}

	protected override void OnTap()
	{
		FireValueChanged();
	}
}

public class UIActionBtn : UIButton
{
}

public class UIRadioBtn : AutoSpriteControlBase
{
	protected bool m_value;

	// Turning one on turns off the other radio buttons of its group (the children of its parent).
	public bool Value
	{
		get { return m_value; }
		set
		{
			if (m_value == value)
				return;
			m_value = value;
			if (value && transform.parent != null)
			{
				foreach (UIRadioBtn other in transform.parent.GetComponentsInChildren<UIRadioBtn>(true))
				{
					if (other != this && other.transform.parent == transform.parent)
						other.Value = false;
				}
			}
			FireValueChanged();
		}
	}

	protected override void OnTap()
	{
		Value = true;
	}
}

public static class RadioBtnGroup
{
	// The radio button that is on among the group's children.
	public static UIRadioBtn GetSelected(GameObject group)
	{
		foreach (UIRadioBtn btn in group.GetComponentsInChildren<UIRadioBtn>(true))
		{
			if (btn.transform.parent == group.transform && btn.Value)
				return btn;
		}
		return null;
	}
}

// Its states are its animations (one per state, named as the state); with none it is a two-state toggle.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	protected int curStateIndex;

	private int StateCount
	{
		get { return animations.Length > 0 ? animations.Length : 2; }
	}

	public int StateNum
	{
		get { return curStateIndex; }
	}

	public int GetStateIndex(string stateName)
	{
		for (int i = 0; i < animations.Length; ++i)
		{
			if (animations[i] != null && animations[i].name == stateName)
				return i;
		}
		return -1;
	}

	public void SetToggleState(int s, bool suppressTransition)
	{
		if (s < 0 || s >= StateCount)
			return;
		curStateIndex = s;
		if (s < animations.Length)
			SetFrame(animations[s], 0);
	}

	public void SetToggleState(string stateName, bool suppressTransition)
	{
		SetToggleState(GetStateIndex(stateName), suppressTransition);
	}

	public void SetToggleState(string stateName)
	{
		SetToggleState(stateName, false);
	}

	public void SetState(int s)
	{
		SetToggleState(s, false);
	}

	protected override void OnTap()
	{
		SetToggleState((curStateIndex + 1) % StateCount, false);
		FireValueChanged();
	}
}

public class UISlider : AutoSpriteControlBase
{
	// 0 at one end, 1 at the other; a scroll list sets it as it scrolls.
	internal float m_value;

	public void UpdateValue()
	{
		m_value = Mathf.Clamp01(m_value);
	}

	protected override void OnTap()
	{
	}
}

public class UITextField : AutoSpriteControlBase
{
	public delegate string ValidationDelegate(UITextField field, string text, ref int insPos);
	public delegate void FocusDelegate(IUIObject field);

	protected ValidationDelegate validationDelegate;
	protected FocusDelegate focusDelegate;

	public void SetValidationDelegate(ValidationDelegate del)
	{
		validationDelegate = del;
	}

	public void SetFocusDelegate(FocusDelegate del)
	{
		focusDelegate = del;
	}

	// Called by UIManager when the field gets the keyboard focus.
	internal void GotFocus()
	{
		if (focusDelegate != null)
			focusDelegate(this);
	}

	// Text typed into the field: the validation delegate may change it before it is kept.
	public string SetInputText(string inputText, ref int insertPt)
	{
		if (validationDelegate != null)
			inputText = validationDelegate(this, inputText, ref insertPt);
		if (inputText != Text)
		{
			Text = inputText;
			FireValueChanged();
		}
		return Text;
	}

	protected override void OnTap()
	{
		UIManager.instance.FocusObject = this;
	}
}
