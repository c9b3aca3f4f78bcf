using UnityEngine;

/// <summary>
/// The visible part of a State: Open shows its object, Close hides it.
/// </summary>
public class GUIView : MonoBehaviour
{
    public State State { get; set; }

    #region Public API

    public virtual void Init()
    {
    }

    public virtual void Open()
    {
        gameObject.SetActive(true);
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }

    #endregion
}
