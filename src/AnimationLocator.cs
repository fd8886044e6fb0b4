/*
 * A place on screen that animate objects are put at.
 */
using UnityEngine;

public class AnimationLocator : MonoBehaviour
{
    public AnimationManager m_AnimationManager;

    /// <summary>
    /// Puts the object under this locator at its origin; the flags choose how a tween would
    /// travel, and nothing travels here.
    /// </summary>
    public void PlaceAnimateObject(AnimateObject animateObject, bool bInstant = true, bool bScale = false, bool bRotate = false)
    {
        animateObject.transform.SetParent(transform, false);
        animateObject.transform.localPosition = Vector3.zero;
    }

    public void SetAnimationManager(AnimationManager animationManager)
    {
        m_AnimationManager = animationManager;
    }
}
