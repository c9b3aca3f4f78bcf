/*
 * Base class for popup views. Init caches the panel and the longest tween time, Open raises the
 * panel depth by 100 for each PopupCount and Close restores it, and close or back input goes to
 * the popup state.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class PopupBaseView : GUIView
{
    public UITweener[] Tweens;

    public float LongestTween { get; private set; }

    protected PopupBaseState PopupState{get { return State as PopupBaseState; }}

    public static int PopupCount = 0;
    protected UIPanel popupPanel;
    /// <summary>
    /// Depth before the Open offset was added; -1 means no offset is applied.
    /// </summary>
    private int originalDepth = -1;

    public override void Init()
    {
        base.Init();

        popupPanel = GetComponent<UIPanel>();
        LongestTween = 0f;

        for (int i = 0; i < Tweens.Length; i++)
        {
            Tweens[i].enabled = false;
            // A tween's end time is its delay plus its duration, so 0.2 + 0.3 gives 0.5 unless
            // another tween ends later.
            LongestTween = Mathf.Max(Tweens[i].delay + Tweens[i].duration, LongestTween);
        }
    }

    #region Public API

    public override void Open()
    {
        if (originalDepth < 0)
            originalDepth = popupPanel.depth;

        // For example, a panel at depth 5 with PopupCount 2 opens at depth 205.
        popupPanel.depth += PopupCount * 100;

        base.Open();
    }

    public override void Close()
    {
        if (originalDepth >= 0)
        {
            popupPanel.depth = originalDepth;
            originalDepth = -1;
        }
        base.Close();
    }

    public virtual void OnBlackOverlayClicked()
    {
        OnCloseClicked();
    }

    public virtual void OnCloseClicked()
    {
        PopupState.ClosePopup();
    }

    public virtual void OnBackClicked()
    {
        PopupState.ClosePopup();
    }

    #endregion
    
    public void AnimateIn()
    {
        for (int i = 0; i < Tweens.Length; i++)
        {
            Tweens[i].Play(true);
        }
    }

    public void AnimateOut()
    {
        for (int i = 0; i < Tweens.Length; i++)
        {
            Tweens[i].Play(false);
        }
    }
}
