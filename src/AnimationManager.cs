/*
 * Knows the locators by parent group and index, and moves animate objects to locators.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationManager : MonoBehaviour
{
    public Dictionary<int, Dictionary<int, AnimationLocator>> m_AnimationLocators = new Dictionary<int, Dictionary<int, AnimationLocator>>();

    public void SetAnimationLocator(int parent, int index, AnimationLocator locator)
    {
        if (!m_AnimationLocators.ContainsKey(parent))
        {
            m_AnimationLocators[parent] = new Dictionary<int, AnimationLocator>();
        }
        m_AnimationLocators[parent][index] = locator;
    }

    public void SetAnimationLocator(TwilightLib.GAME_ANIM_LOCATOR_PARENTS parent, int index, AnimationLocator locator)
    {
        SetAnimationLocator((int)parent, index, locator);
    }

    /// <summary>
    /// Moves the object to the locator; with no tweening here it arrives at once, and onArrived
    /// runs then.
    /// </summary>
    public void StartAnimationToLocator(AnimateObject animateObject, AnimationLocator locator, int slot, System.Action onArrived, float delay)
    {
        animateObject.gameObject.SetActive(true);
        locator.PlaceAnimateObject(animateObject);
        if (onArrived != null)
        {
            onArrived();
        }
    }
}
