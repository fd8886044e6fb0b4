/*
 * A card object: its instance ID (card number + 100) and how it is shown.
 */
using UnityEngine;

public class TwilightCard : MonoBehaviour
{
    public int m_InstanceID;
    public bool m_bFacedown = true;
    public bool m_bMagnified;
    public Sprite m_IconBackground;
    // The crisis result the card shows, 0 for none.
    public int m_CrisisCardResult;

    public int DefinitionIndex
    {
        get { return m_InstanceID - (int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET; }
    }

    public int GetCardInstanceID()
    {
        return m_InstanceID;
    }

    public void MakeFacedown(bool bFacedown)
    {
        m_bFacedown = bFacedown;
    }

    public void Magnify(bool bAnimate)
    {
        m_bMagnified = true;
    }

    public void SetActiveCrisisCardResult(int result)
    {
        m_CrisisCardResult = result;
    }
}
