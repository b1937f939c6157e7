// Host-side helper for the NGUI stand-in (not part of NGUI), written for this project: what the
// UI camera does when a finger taps a widget, and typing into a UIInput.
using UnityEngine;

public static class NGUIHost
{
    // A tap on go: an active object whose collider (if any) is enabled gets its enabled UIButton's
    // onClick run, then the OnClick message. True when a button ran.
    public static bool Click(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        Collider c = go.GetComponent<Collider>();
        Collider2D c2 = go.GetComponent<Collider2D>();
        if ((c != null && !c.enabled) || (c == null && c2 != null && !c2.enabled)) return false;
        bool ran = false;
        UIButton button = go.GetComponent<UIButton>();
        if (button != null && button.isEnabled)
        {
            UIButton before = UIButton.current;
            UIButton.current = button;
            try { EventDelegate.Execute(button.onClick); }
            finally { UIButton.current = before; }
            ran = true;
        }
        if (go != null) go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        return ran;
    }

    // Types text into the UIInput on go (or under it): sets its value (label + onChange), then submits.
    public static bool Type(GameObject go, string text)
    {
        if (go == null) return false;
        UIInput input = go.GetComponent<UIInput>();
        if (input == null) input = go.GetComponentInChildren<UIInput>();
        if (input == null) return false;
        input.value = text;
        input.Submit();
        return true;
    }
}
