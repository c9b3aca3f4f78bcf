// Stand-in for NGUI's controls (UIButton, UIPanel, UIProgressBar, UIInput, UIScrollView), tweens (UITweener, TweenScale) and NGUITools
using System;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    private string _normalSprite;
    private bool _isEnabled = true;

    // The sprite shown while the button is idle: that of the UISprite on the same object.
    public string normalSprite
    {
        get
        {
            UISprite sprite = GetComponent<UISprite>();
            return _normalSprite ?? (sprite != null ? sprite.spriteName : null);
        }
        set
        {
            _normalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = value;
            }
        }
    }

    public bool isEnabled
    {
        get { return enabled && _isEnabled; }
        set { _isEnabled = value; }
    }
}

public class UIPanel : MonoBehaviour
{
    public int depth;
}

public class UIProgressBar : MonoBehaviour
{
    private float _value;

    public float value
    {
        get { return _value; }
        set { _value = Math.Clamp(value, 0f, 1f); }
    }
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
}

// The scroll offset is the view's local position; ResetPosition scrolls back to the start.
public class UIScrollView : MonoBehaviour
{
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    public void ResetPosition()
    {
        transform.localPosition = Vector3.zero;
    }
}

// Runs from its factor's current value to 1 (forward) or 0 (reverse) over duration seconds after delay, then disables itself.
public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;

    private float _factor;
    private float _delayLeft;
    private int _direction = 1;

    public void Play(bool forward)
    {
        _direction = forward ? 1 : -1;
        _delayLeft = delay;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    private void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (_delayLeft > 0f)
        {
            _delayLeft -= dt;
            return;
        }
        _factor = Math.Clamp(_factor + _direction * (duration > 0f ? dt / duration : 1f), 0f, 1f);
        OnUpdate(_factor);
        if (_factor == (_direction > 0 ? 1f : 0f))
        {
            enabled = false;
        }
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject child = UnityEngine.Object.Instantiate(prefab);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = Vector3.zero;
        child.transform.localScale = Vector3.one;
        return child;
    }
}
