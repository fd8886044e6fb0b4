/*
 * Opens and closes the popups. m_Popups is indexed by EPopups as the scene wires it; Start hands
 * each popup this manager. At most one popup is open, and only the open popup may be hidden.
 */
using UnityEngine;

public class PopupManager : MonoBehaviour
{
    public Popup_Base[] m_Popups;

    private EPopups m_ActivePopup = EPopups.NONE;
    private Popup_Base m_HiddenPopup;

    void Start()
    {
        foreach (Popup_Base popup in m_Popups)
        {
            if (popup != null)
            {
                popup.m_PopupManager = this;
            }
        }
    }

    /// <summary>
    /// Dismisses the open popup, then activates the new one; NONE leaves no popup open.
    /// </summary>
    public void SetPopup(EPopups popup)
    {
        Popup_Base previous = m_Popups[(int)m_ActivePopup];
        m_ActivePopup = popup;
        m_HiddenPopup = null;
        if (previous != null)
        {
            previous.DismissPopup();
        }
        if (m_Popups[(int)popup] != null)
        {
            m_Popups[(int)popup].ActivatePopup();
        }
    }

    /// <summary>
    /// Agrees only for the open popup while it is not hidden, and then holds it as hidden.
    /// </summary>
    public bool HideActivePopup(Popup_Base popup)
    {
        if (popup == null || popup != m_Popups[(int)m_ActivePopup] || m_HiddenPopup != null)
        {
            return false;
        }
        m_HiddenPopup = popup;
        return true;
    }

    /// <summary>
    /// Agrees only for the hidden popup, which is then no longer held as hidden.
    /// </summary>
    public bool RestoreHiddenPopup(Popup_Base popup)
    {
        if (popup == null || popup != m_HiddenPopup)
        {
            return false;
        }
        m_HiddenPopup = null;
        return true;
    }
}
