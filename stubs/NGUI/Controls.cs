// Stand-in for the NGUI widget kit's controls and layout: UIButton, UIInput, UIToggle, UIPopupList, UIScrollBar, UIScrollView, UIGrid, UITextList, NGUITools.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A click (go.SendMessage("OnClick")) runs the onClick list while the button is enabled.</summary>
public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public void OnClick()
    {
        if (enabled) EventDelegate.Execute(onClick);
    }
}

/// <summary>A text field. A click focuses it; Return (or keypad Enter) while focused submits.</summary>
public class UIInput : MonoBehaviour
{
    public string value = "";
    public Color activeTextColor = Color.white;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public bool isSelected;

    public void OnClick() { isSelected = true; }

    public void RemoveFocus() { isSelected = false; }

    public void Submit() { EventDelegate.Execute(onSubmit); }

    void Update()
    {
        if (isSelected && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) Submit();
    }
}

/// <summary>A check box: a click flips value; a change runs onChange.</summary>
public class UIToggle : MonoBehaviour
{
    bool mValue;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public bool value
    {
        get => mValue;
        set
        {
            if (mValue == value) return;
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }

    public void OnClick()
    {
        if (enabled) value = !value;
    }
}

/// <summary>A drop-down list: value is the chosen entry of items.</summary>
public class UIPopupList : MonoBehaviour
{
    public List<string> items = new List<string>();
    public string value;
}

/// <summary>A scroll bar or slider, value 0..1; a change runs onChange.</summary>
public class UIScrollBar : MonoBehaviour
{
    float mValue;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public float value
    {
        get => mValue;
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            EventDelegate.Execute(onChange);
        }
    }
}

/// <summary>A scrolled area. Nothing is clipped here: scrolling moves the view's transform (its content),
/// and the view remembers where the content stood at Start.</summary>
public class UIScrollView : MonoBehaviour
{
    Vector3 mStart;
    bool mStartKnown;

    void Start() { RememberStart(); }

    void RememberStart()
    {
        if (mStartKnown) return;
        mStart = transform.localPosition;
        mStartKnown = true;
    }

    /// <summary>Scrolls back to the start: the first rows are in view.</summary>
    public void ResetPosition()
    {
        RememberStart();
        transform.localPosition = mStart;
        UpdatePosition();
    }

    /// <summary>Takes the content's place as the start if none is known yet (no scroll bars here).</summary>
    public void UpdatePosition()
    {
        RememberStart();
    }
}

/// <summary>Lays its children out in cells, row by row (Horizontal) or column by column (Vertical).</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    /// <summary>Cells per line; 0 = one endless line.</summary>
    public int maxPerLine;
    void Start() { Reposition(); }

    /// <summary>The children that take cells (inactive ones take none), in layout order.</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform t in transform)
            if (t.gameObject.activeSelf) list.Add(t);
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return list;
    }

    /// <summary>Every child, active or not, in child order.</summary>
    public List<Transform> GetAllChildList()
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform t in transform) list.Add(t);
        return list;
    }

    /// <summary>Cell i sits at (cellWidth * column, -cellHeight * row); z is kept.</summary>
    public void Reposition()
    {
        int x = 0, y = 0;
        foreach (Transform t in GetChildList())
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

/// <summary>A text area that keeps the lines added to it.</summary>
public class UITextList : MonoBehaviour
{
    public readonly List<string> lines = new List<string>();

    public void Add(string text)
    {
        lines.Add(text);
    }
}

public static class NGUITools
{
    /// <summary>Instantiates prefab under parent: zero local position and rotation, unit scale, parent's layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }
}
