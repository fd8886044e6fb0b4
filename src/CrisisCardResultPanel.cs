/*
 * Shows crisis card outcomes in a row of 1-based result slots. SetCrisisCardResult looks the card
 * up in a fixed table, records its number and roll in the slot, and picks a base sprite from the
 * card's faction and the roll; the card's table position also selects its icon. Pressing a slot
 * uses the stored number to fetch and magnify the card object. UpdateAnimationLocators registers
 * each slot's locator under the same 1-based numbering so cards can be animated to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrisisCardResultPanel : MonoBehaviour
{
    [SerializeField]
    private CrisisCardResultDisplay[] m_CrisisCardResultDisplays;

    [SerializeField]
    private Sprite[] m_CrisisCardResultBaseSprites;

    [SerializeField]
    private Sprite[] m_CrisisCardSprites;

    /// <summary>
    /// Table order matters: an entry's index also indexes m_CrisisCardSprites, so the icon sprites
    /// must follow this order.
    /// </summary>
    private static CrisisCardDefinition[] m_CrisisCardDefinitions = new CrisisCardDefinition[]
    {
        new CrisisCardDefinition(141, TwilightCardDefinition.ECardFaction.E_CARDFACTION_USSR),
        new CrisisCardDefinition(142, TwilightCardDefinition.ECardFaction.E_CARDFACTION_USA),
        new CrisisCardDefinition(143, TwilightCardDefinition.ECardFaction.E_CARDFACTION_USA),
        new CrisisCardDefinition(144, TwilightCardDefinition.ECardFaction.E_CARDFACTION_USSR),
        new CrisisCardDefinition(145, TwilightCardDefinition.ECardFaction.E_CARDFACTION_USSR),
        new CrisisCardDefinition(146, TwilightCardDefinition.ECardFaction.E_CARDFACTION_USA)
    };

    /// <summary>
    /// Returns without change when any array is unset; an unknown card number or a roll outside 0–6
    /// also returns early.
    /// </summary>
    public void SetCrisisCardResult(int resultIndex, int crisisCardNumber, int resultValue)
    {
        if ((m_CrisisCardDefinitions == null) || (m_CrisisCardResultDisplays == null) || (m_CrisisCardResultBaseSprites == null))
        {
            return;
        }

        // Slots are numbered from 1; index 0 or anything past the array end is ignored.
        if ((resultIndex < 1) || (resultIndex > m_CrisisCardResultDisplays.Length))
        {
            return;
        }

        // The stored number and roll are cleared before any later check, so an early return below
        // leaves the slot with number 0, which the press handler ignores.
        m_CrisisCardResultDisplays[resultIndex - 1].m_CrisisCardNumber = 0;
        m_CrisisCardResultDisplays[resultIndex - 1].m_CrisisCardResult = 0;

        // A roll of 0 clears the slot and hides its base object.
        if (resultValue == 0)
        {
            if (m_CrisisCardResultDisplays[resultIndex - 1].m_ResultBase != null)
            {
                m_CrisisCardResultDisplays[resultIndex - 1].m_ResultBase.SetActive(false);
            }

            return;
        }

        if ((resultValue < 1) || (resultValue > 6))
        {
            return; // This should not happen, added for robustness.
        }

        int crisisCardDefinitionIndex = -1;
        for (int index = 0; index < m_CrisisCardDefinitions.Length; index++)
        {
            if (m_CrisisCardDefinitions[index].m_CrisisCardNumber == crisisCardNumber)
            {
                crisisCardDefinitionIndex = index;
                break;
            }
        }

        if (crisisCardDefinitionIndex == -1)
        {
            return;
        }

        m_CrisisCardResultDisplays[resultIndex - 1].m_CrisisCardNumber = crisisCardNumber;
        m_CrisisCardResultDisplays[resultIndex - 1].m_CrisisCardResult = resultValue;

        // The base sprite index is 0 by default, 1 for a low roll and 2 for a high roll. USSR
        // cards use 1 for rolls 1–3, 0 for 4–5 and 2 for 6. USA cards use 1 for a roll of 1, 0 for
        // 2–3 and 2 for 4–6. For example, card 142 rolled 4 gives index 2.
        int resultBaseSpriteIndex = 0;
        if (m_CrisisCardDefinitions[crisisCardDefinitionIndex].m_CrisisCardFaction == TwilightCardDefinition.ECardFaction.E_CARDFACTION_USSR)
        {
            if ( resultValue <= 3 )
            {
                resultBaseSpriteIndex = 1;
            }
            else if ( resultValue >= 6 )
            {
                resultBaseSpriteIndex = 2;
            }
        }
        else if (m_CrisisCardDefinitions[crisisCardDefinitionIndex].m_CrisisCardFaction == TwilightCardDefinition.ECardFaction.E_CARDFACTION_USA)
        {
            if ( resultValue <= 1 )
            {
                resultBaseSpriteIndex = 1;
            }
            else if ( resultValue >= 4 )
            {
                resultBaseSpriteIndex = 2;
            }
        }

        // Each part is shown only when its reference is set and its sprite index lies inside the
        // array.
        if ((m_CrisisCardResultDisplays[resultIndex - 1].m_ResultBaseImage != null) && (m_CrisisCardResultBaseSprites != null) && (resultBaseSpriteIndex < m_CrisisCardResultBaseSprites.Length))
        {
            m_CrisisCardResultDisplays[resultIndex - 1].m_ResultBaseImage.sprite = m_CrisisCardResultBaseSprites[resultBaseSpriteIndex];
            m_CrisisCardResultDisplays[resultIndex - 1].m_ResultBaseImage.gameObject.SetActive(true);
        }

        if ((m_CrisisCardResultDisplays[resultIndex - 1].m_CardIconImage != null) && (m_CrisisCardSprites != null) && (crisisCardDefinitionIndex < m_CrisisCardSprites.Length))
        {
            m_CrisisCardResultDisplays[resultIndex - 1].m_CardIconImage.sprite = m_CrisisCardSprites[crisisCardDefinitionIndex];
            m_CrisisCardResultDisplays[resultIndex - 1].m_CardIconImage.gameObject.SetActive(true);
        }

        if (m_CrisisCardResultDisplays[resultIndex - 1].m_ResultValue != null)
        {
            m_CrisisCardResultDisplays[resultIndex - 1].m_ResultValue.text = resultValue.ToString();
            m_CrisisCardResultDisplays[resultIndex - 1].m_ResultValue.gameObject.SetActive(true);
        }

        if (m_CrisisCardResultDisplays[resultIndex - 1].m_ResultBase != null)
        {
            m_CrisisCardResultDisplays[resultIndex - 1].m_ResultBase.SetActive(true);
        }
    }

    public void OnCrisisCardResultDisplayPressed(int resultIndex)
    {
        if(m_CrisisCardResultDisplays == null)
        {
            return;
        }

        if ((resultIndex < 1) || (resultIndex > m_CrisisCardResultDisplays.Length))
        {
            return;
        }

        CrisisCardResultDisplay crisisCardResultDisplay = m_CrisisCardResultDisplays[resultIndex - 1];
        // Number 0 means the slot was never filled or was cleared.
        if (crisisCardResultDisplay.m_CrisisCardNumber == 0)
        {
            return;
        }

        if (crisisCardResultDisplay.m_CrisisCardResultLocator == null)
        {
            return;
        }

        GameObject twilightGameObject = GameObject.Find("/TwilightStruggle");
        if (twilightGameObject == null)
        {
            return;
        }

        TwilightCardManager cardManager = twilightGameObject.GetComponent<TwilightCardManager>();
        if (cardManager == null)
        {
            return;
        }

        // The card object's instance ID is the crisis card number plus 100, so card 143 is fetched
        // as 243.
        GameObject crisisCard = cardManager.GetCardFromInstanceID(crisisCardResultDisplay.m_CrisisCardNumber + (int)CardDefinitions.ECardOffset.CARD_DEFINE_ECARD_OFFSET, false);
        if (crisisCard == null || crisisCard.activeInHierarchy)
        {
            return; // Card object not found, also no need to show it again if it's already on the screen.
        }
        crisisCard.SetActive(true);
        // The card is activated before it is placed at the slot's locator, and it is magnified
        // after that.
        crisisCardResultDisplay.m_CrisisCardResultLocator.PlaceAnimateObject(crisisCard.GetComponent<AnimateObject>(), true, true, true);
        TwilightCard crisisCardScript = crisisCard.GetComponent<TwilightCard>();
        if (crisisCardScript != null)
        {
            crisisCardScript.Magnify(false);
        }
    }

    public void UpdateAnimationLocators(AnimationManager animation_manager)
    {
        if((m_CrisisCardResultDisplays == null) || (animation_manager == null))
        {
            return;
        }

        for (int resultIndex = 0; resultIndex < m_CrisisCardResultDisplays.Length; resultIndex++)
        {
            if (m_CrisisCardResultDisplays[resultIndex].m_CrisisCardResultLocator != null)
            {
                // Slot k (0-based here) registers as locator k+1, matching the 1-based indices
                // used by the other methods.
                animation_manager.SetAnimationLocator(TwilightLib.GAME_ANIM_LOCATOR_PARENTS.ECrisisCardResult, resultIndex + 1, m_CrisisCardResultDisplays[resultIndex].m_CrisisCardResultLocator);
            }
        }
    }
}
