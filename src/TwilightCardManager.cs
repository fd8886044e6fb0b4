/*
 * Makes the card objects. The game's own cards are kept by instance ID (card number + 100);
 * temporary cards are new inactive objects that the caller owns and destroys.
 */
using System.Collections.Generic;
using UnityEngine;

public class TwilightCardManager : MonoBehaviour
{
    public Sprite[] m_CardIconBackgrounds;

    private Dictionary<int, GameObject> m_Cards = new Dictionary<int, GameObject>();

    public GameObject CreateTemporaryCard(int instanceID)
    {
        GameObject card = new GameObject("Card_" + instanceID);
        card.SetActive(false);
        card.AddComponent<TwilightCard>().m_InstanceID = instanceID;
        card.AddComponent<AnimateObject>().m_AnimationManager = GetComponent<AnimationManager>();
        return card;
    }

    public GameObject CreateTemporaryCard(ECard card)
    {
        return CreateTemporaryCard((int)card + (int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET);
    }

    /// <summary>
    /// The game's card object for the instance ID; bCreate deals it into the game when it is not
    /// there yet, otherwise a missing card gives null.
    /// </summary>
    public GameObject GetCardFromInstanceID(int instanceID, bool bCreate)
    {
        GameObject card;
        if (!m_Cards.TryGetValue(instanceID, out card) && bCreate)
        {
            card = CreateTemporaryCard(instanceID);
            m_Cards[instanceID] = card;
        }
        return card;
    }

    /// <summary>
    /// Backs the card's superpower icon with that side's sprite (EPlayer order).
    /// </summary>
    public void SetCardIconBackground(TwilightCard card, EPlayer player)
    {
        card.m_IconBackground = m_CardIconBackgrounds[(int)player];
    }
}
