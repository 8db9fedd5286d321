// The host's helper for building scenes: makes the plain objects a scene file would hold
// (UI placeholders, cameras, the Canvas, blank art and audio clips of a given length).
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Every helper creates a new object on each call, and nothing is cached, so two calls with the
/// same name give two separate objects. All helpers except Make return the component, not the
/// object.
/// </summary>
public static class SceneKit
{
    #region Objects

    /// <summary>
    /// Without a parent the object stays at the scene's root. With one, it joins the parent's
    /// hierarchy and so follows the parent's active state.
    /// </summary>
    public static GameObject Make(string _Name, GameObject _Parent = null)
    {
        GameObject go = new GameObject(_Name);
        if (_Parent != null)
        {
            go.transform.SetParent(_Parent.transform);
        }
        return go;
    }

    public static T Add<T>(string _Name, GameObject _Parent = null) where T : Component
    {
        return Make(_Name, _Parent).AddComponent<T>();
    }

    #endregion

    #region UI

    public static Text Text(string _Name, GameObject _Parent, string _Value = "")
    {
        Text text = Add<Text>(_Name, _Parent);
        text.text = _Value;
        return text;
    }

    public static TextMeshProUGUI Tmp(string _Name, GameObject _Parent, string _Value = "")
    {
        TextMeshProUGUI text = Add<TextMeshProUGUI>(_Name, _Parent);
        text.text = _Value;
        return text;
    }

    public static Image Image(string _Name, GameObject _Parent)
    {
        return Add<Image>(_Name, _Parent);
    }

    /// <summary>
    /// The Image is created first and set as the button's target graphic, and an Animator is added.
    /// A null handler leaves the button with no listener.
    /// </summary>
    public static Button Button(string _Name, GameObject _Parent, UnityAction _OnClick)
    {
        GameObject go = Make(_Name, _Parent);
        Image image = go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        button.image = image;
        go.AddComponent<Animator>();
        if (_OnClick != null)
        {
            button.onClick.AddListener(_OnClick);
        }
        return button;
    }

    public static Toggle Toggle(string _Name, GameObject _Parent)
    {
        return Add<Toggle>(_Name, _Parent);
    }

    /// <summary>
    /// The child is always named Content, and the cast requires its transform to be a
    /// RectTransform.
    /// </summary>
    public static ScrollRect Scroll(string _Name, GameObject _Parent)
    {
        ScrollRect scroll = Add<ScrollRect>(_Name, _Parent);
        GameObject content = Make("Content", scroll.gameObject);
        scroll.content = (RectTransform)content.transform;
        return scroll;
    }

    #endregion

    #region Assets

    public static AudioClip Clip(string _Name, float _Seconds = 0.2f)
    {
        // The sample count is seconds times 44100, truncated, for one channel at 44100 Hz: 0.2 s
        // gives 8820 samples and 30 s gives 1323000.
        return AudioClip.Create(_Name, (int)(_Seconds * 44100), 1, 44100, false);
    }

    public static Sprite Sprite(string _Name)
    {
        // Each call makes its own blank 2x2 texture, with the pivot at the centre and 100 pixels
        // per unit.
        Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f), 100f);
        sprite.name = _Name;
        return sprite;
    }

    #endregion

    #region Cameras

    public static Camera Camera(string _Name)
    {
        return Add<Camera>(_Name);
    }

    public static Canvas Canvas()
    {
        return Add<Canvas>("Canvas");
    }

    #endregion
}
