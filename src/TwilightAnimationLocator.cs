/*
 * A locator that knows whether the local player may see the cards placed at it, and turns them
 * face up or face down to match.
 */
public class TwilightAnimationLocator : AnimationLocator
{
    public bool m_bVisibleToLocalPlayer = true;

    public void SetVisibleToLocalPlayer(bool bVisible)
    {
        m_bVisibleToLocalPlayer = bVisible;
        foreach (TwilightCard card in GetComponentsInChildren<TwilightCard>())
        {
            card.MakeFacedown(!bVisible);
        }
    }
}
