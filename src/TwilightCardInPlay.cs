/*
 * A card whose effect stays in play, with the option IDs of the abilities it grants.
 */
using UnityEngine;

public class TwilightCardInPlay : MonoBehaviour
{
    public TwilightCard m_SourceCard;
    public ushort[] m_AbilityInstanceIDs;

    public TwilightCard GetSourceCard()
    {
        return m_SourceCard;
    }

    public bool IsAbilityInstance(ushort selectionID)
    {
        return System.Array.IndexOf(m_AbilityInstanceIDs, selectionID) != -1;
    }
}
