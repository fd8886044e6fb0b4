/*
 * Base of every popup. The PopupManager hands each popup itself and calls ActivatePopup and
 * DismissPopup, which show and hide the popup's object unless a popup overrides them; the other
 * virtual calls are the buttons and hooks a popup may override, and do nothing here.
 */
using UnityEngine;

public class Popup_Base : MonoBehaviour
{
    public PopupManager m_PopupManager;

    public virtual void ActivatePopup()
    {
        gameObject.SetActive(true);
    }

    public virtual void DismissPopup()
    {
        gameObject.SetActive(false);
    }

    public virtual void StartTimer()
    {
    }

    public virtual void EndAnnounce()
    {
    }

    public virtual void OnActionButtonGeneric()
    {
    }

    public virtual void OnActionButtonCheck()
    {
    }

    public virtual void OnActionButtonCancel()
    {
    }

    public virtual void OnActionButtonRoll()
    {
    }

    public virtual void OnActionButtonCommit()
    {
    }

    public virtual bool GetIsHidden()
    {
        return false;
    }

    public virtual void HandleTutorialFlags(uint tutorialFlags)
    {
    }

    public virtual void RebuildPopup()
    {
    }

    public virtual bool BlockGameUpdate()
    {
        return false;
    }

    /// <summary>
    /// Colours the popup for the given superpower through the ColorBySuperPower beside it, if any.
    /// </summary>
    public void Colorize(bool bIsUSA)
    {
        ColorBySuperPower colorizer = GetComponent<ColorBySuperPower>();
        if (colorizer != null)
        {
            colorizer.Colorize(bIsUSA);
        }
    }
}
