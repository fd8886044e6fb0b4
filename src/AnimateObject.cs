/*
 * An object that locators place and the animation manager moves.
 */
using UnityEngine;

public class AnimateObject : MonoBehaviour
{
    public AnimationManager m_AnimationManager;

    public AnimationManager GetAnimationManager()
    {
        return m_AnimationManager;
    }
}
