/*
 * One crisis card result slot: the card number and roll it shows, its parts, and the locator a
 * pressed slot shows the card at.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrisisCardResultDisplay : MonoBehaviour
{
    public int m_CrisisCardNumber;
    public int m_CrisisCardResult;
    public GameObject m_ResultBase;
    public Image m_ResultBaseImage;
    public Image m_CardIconImage;
    public Text m_ResultValue;
    public AnimationLocator m_CrisisCardResultLocator;
}
