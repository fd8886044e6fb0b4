/*
 * A locator that knows whether the local player may see the cards placed at it.
 */
public class TwilightAnimationLocator : AnimationLocator
{
    public bool m_bVisibleToLocalPlayer = true;

    public void SetVisibleToLocalPlayer(bool bVisible)
    {
        m_bVisibleToLocalPlayer = bVisible;
    }
}
