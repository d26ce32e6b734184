// Scene-building helpers for the example's scenes: what a Unity scene file would hold, written in code.
// Positions of UI objects are their centres, in pixels from the parent's bottom-left corner.
using System;
using System.Reflection;
using GoogleARCore;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Kit
{
    /// <summary>
    /// Parents with worldPositionStays false, so the new object keeps an identity local transform
    /// under its parent; it is deactivated only after parenting.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        if (!active) g.SetActive(false);
        return g;
    }

    /// <summary>
    /// Returns the same object so calls chain, as in Obj("Hoop", stand.transform).At(0, 1.5f,
    /// 0.4f), which places it relative to its parent.
    /// </summary>
    public static GameObject At(this GameObject g, float x, float y, float z)
    {
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    // Adds a component and sets its serialised fields (private ones too), as the scene file would.
    public static T Add<T>(this GameObject g, params (string name, object value)[] fields) where T : Component
    {
        // An existing T is reused, so a second Add<T> only sets fields on it; a second component
        // of the same type needs AddComponent, as with the extra audio sources of scene 0.
        var c = g.GetComponent<T>() ?? g.AddComponent<T>();
        Set(c, fields);
        return c;
    }

    public static void Set(object target, params (string name, object value)[] fields)
    {
        foreach (var (name, value) in fields)
        {
            // Each name is looked up from the runtime type up through its base types, declared
            // members only, so private fields of base classes are reached; in each type a field is
            // tried before a writable property, and the first match wins. A name found nowhere
            // throws ArgumentException, with earlier pairs already set.
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = t.GetField(name, all);
                // The jump skips the throw and goes on to the next pair.
                if (f != null) { f.SetValue(target, value); goto next; }
                var p = t.GetProperty(name, all);
                if (p != null && p.CanWrite) { p.SetValue(target, value); goto next; }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + name);
        next:;
        }
    }

    public static Camera MainCamera(string name = "Main Camera", Transform parent = null)
    {
        var g = Obj(name, parent);
        // Camera.main finds the camera by this tag; the runner's camera line depends on it.
        g.tag = "MainCamera";
        return g.AddComponent<Camera>();
    }

    // The ARCore device: an enabled session whose config holds an augmented image database.
    public static GameObject ArDevice()
    {
        var config = ScriptableObject.CreateInstance<ARCoreSessionConfig>();
        config.AugmentedImageDatabase = ScriptableObject.CreateInstance<AugmentedImageDatabase>();
        var device = Obj("ARCore Device");
        device.Add<ARCoreSession>(("SessionConfig", config));
        return device;
    }

    public static GameObject EventSystem() => Obj("EventSystem").Add<EventSystem>().gameObject;

    public static Transform Canvas(string name, Transform parent = null, int order = 0)
    {
        var g = Obj(name, parent);
        g.AddComponent<RectTransform>();
        // Higher sorting orders draw on top: scene 0's dialog canvas uses 10, the record canvas 1.
        g.Add<Canvas>().sortingOrder = order;
        g.AddComponent<GraphicRaycaster>();
        return g.transform;
    }

    public static GameObject UI(string name, Transform parent, float x, float y, float w, float h, bool active = true)
    {
        var g = new GameObject(name);
        var rt = g.AddComponent<RectTransform>();
        rt.SetParent(parent, false);
        // Both anchors sit at the parent's bottom-left corner, so with the default centred pivot
        // anchoredPosition is the centre; UI(name, canvas, 540, 960, 1080, 1920) covers the whole
        // 1080×1920 screen.
        rt.anchorMin = rt.anchorMax = Vector2.zero;
        rt.sizeDelta = new Vector2(w, h);
        rt.anchoredPosition = new Vector2(x, y);
        if (!active) g.SetActive(false);
        return g;
    }

    public static Image Image(string name, Transform parent, float x, float y, float w, float h, bool active = true)
        => UI(name, parent, x, y, w, h, active).Add<Image>();

    public static Text Text(string name, Transform parent, float x, float y, float w, float h, string text = "")
    {
        var t = UI(name, parent, x, y, w, h).Add<Text>();
        t.text = text;
        // Texts never catch raycasts, so a tap on a label reaches the button or image under it.
        t.raycastTarget = false;
        return t;
    }

    public static Button Button(string name, Transform parent, float x, float y, float w = 200, float h = 100, bool active = true)
    {
        var g = UI(name, parent, x, y, w, h, active);
        // The Image is the graphic that the canvas's GraphicRaycaster hits; without it the button
        // could not be clicked.
        g.Add<Image>();
        return g.Add<Button>();
    }

    // A button whose click calls target.method (the inspector's On Click list).
    public static Button Button(string name, Transform parent, float x, float y, UnityEngine.Object target, string method, string argument = null)
    {
        var b = Button(name, parent, x, y);
        b.onClick.AddPersistentListener(target, method, argument);
        return b;
    }
}
