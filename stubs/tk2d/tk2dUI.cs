// Stand-in for 2D Toolkit's UI (tk2d plug-in): buttons (tk2dUIItem) raise their events when the
// host clicks them through SimulateClick; drop-down rows, hover buttons, layouts and the text
// input keep their state. GHModified is the studio's own addition to the plug-in: it does nothing.
using System;
using UnityEngine;

public class tk2dUIBaseItemControl : MonoBehaviour { }

public class tk2dUIItem : MonoBehaviour
{
    public event Action OnDown;
    public event Action OnUp;
    public event Action OnClick;
    public event Action OnRelease;

    public GameObject sendMessageTarget { get; set; }
    public string SendMessageOnDownMethodName = "";
    public string SendMessageOnUpMethodName = "";
    public string SendMessageOnClickMethodName = "";
    public string SendMessageOnReleaseMethodName = "";

    public static void GHModified() { }

    // A press and release over the button, as a tap on it: OnDown, OnUp, OnClick, OnRelease, each
    // followed by its message to sendMessageTarget. An inactive or disabled button takes no click.
    public void SimulateClick()
    {
        if (!enabled || !gameObject.activeInHierarchy) return;
        Raise(OnDown, SendMessageOnDownMethodName);
        Raise(OnUp, SendMessageOnUpMethodName);
        Raise(OnClick, SendMessageOnClickMethodName);
        Raise(OnRelease, SendMessageOnReleaseMethodName);
    }

    void Raise(Action handler, string method)
    {
        if (handler != null) handler();
        if (sendMessageTarget != null && !string.IsNullOrEmpty(method))
            sendMessageTarget.SendMessage(method, this, SendMessageOptions.RequireReceiver);
    }
}

public class tk2dUITweenItem : tk2dUIBaseItemControl
{
    public static void GHModified() { }
}

public class tk2dUIUpDownHoverButton : tk2dUIBaseItemControl
{
    public event Action<tk2dUIUpDownHoverButton> OnToggleOver;
    bool isOver;
    public bool IsOver
    {
        get { return isOver; }
        set { if (isOver != value) { isOver = value; if (OnToggleOver != null) OnToggleOver(this); } }
    }
}

// A row of a drop-down list: a click on the tk2dUIItem on the same object selects it.
public class tk2dUIDropDownItem : tk2dUIBaseItemControl
{
    public float height;
    public int Index { get; set; }
    public tk2dUIUpDownHoverButton upDownHoverBtn { get; set; }
    public event Action<tk2dUIDropDownItem> OnItemSelected;

    protected void OnEnable() { var item = GetComponent<tk2dUIItem>(); if (item != null) item.OnClick += ItemSelected; }
    protected void OnDisable() { var item = GetComponent<tk2dUIItem>(); if (item != null) item.OnClick -= ItemSelected; }
    void ItemSelected() { if (OnItemSelected != null) OnItemSelected(this); }
}

public class tk2dUILayout : MonoBehaviour
{
    public Vector3 bMin = new Vector3(0, -1, 0);
    public Vector3 bMax = new Vector3(1, 0, 0);
}

// A text field: SetFocus(true) opens the on-screen keyboard, whose text becomes the field's.
public class tk2dUITextInput : MonoBehaviour
{
    [SerializeField] string text = "";
    TouchScreenKeyboard keyboard;

    public string Text { get { return text; } set { text = value ?? ""; } }

    public void SetFocus(bool focus)
    {
        keyboard = focus ? TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default) : null;
    }

    void Update()
    {
        if (keyboard == null) return;
        if (!keyboard.wasCanceled) text = keyboard.text;
        if (keyboard.done || keyboard.wasCanceled) keyboard = null;
    }
}
