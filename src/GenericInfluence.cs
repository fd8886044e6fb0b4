/*
 * One influence marker: the amount on the USA or USSR marker, or neither, with the control marker
 * shown when the amount controls the country.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericInfluence : MonoBehaviour
{
    public GameObject m_USA;
    public GameObject m_USSR;
    public GameObject m_Control;
    public Text m_amountText;

    public void SetZeroInfluence()
    {
        Show(false, false, 0, false);
    }

    public void SetInfluenceUSA(int amount, bool bControl)
    {
        Show(true, false, amount, bControl);
    }

    public void SetInfluenceUSSR(int amount, bool bControl)
    {
        Show(false, true, amount, bControl);
    }

    private void Show(bool bUSA, bool bUSSR, int amount, bool bControl)
    {
        m_USA.SetActive(bUSA);
        m_USSR.SetActive(bUSSR);
        m_Control.SetActive(bControl);
        m_amountText.text = amount.ToString();
    }
}
