/*
 * Tests the superpower turn highlight, which sets its animator's IsOn flag on each step from the
 * world's phasing player. The USA copy turns on for phasing player 2 and the USSR copy for player
 * 1. Without a game world it keeps its last state.
 */
using Xunit;

public class HighlightTests
{
    /// <summary>
    /// Creates a highlight in the scene and sets the side it follows before the first step.
    /// </summary>
    static Country_SuperpowerHighlight Highlight(bool bIsUSA)
    {
        Country_SuperpowerHighlight highlight = Scene.Create<Country_SuperpowerHighlight>("Highlight");
        highlight.m_bIsUSA = bIsUSA;
        return highlight;
    }

    [Fact]
    public void TurnHighlight()
    {
        using (TestScene scene = new TestScene())
        {
            Country_SuperpowerHighlight highlight = Highlight(true);
            scene.World.m_PhasingPlayer = 2;
            scene.Step(0.1f);
            Assert.True(highlight.m_animator.GetBool("IsOn"));

            scene.World.m_PhasingPlayer = 1;
            scene.Step(0.1f);
            Assert.False(highlight.m_animator.GetBool("IsOn"));
        }
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    [InlineData(0, false)]
    public void TurnHighlight_UssrCopyFollowsPlayerOne(int phasing, bool bOn)
    {
        using (TestScene scene = new TestScene())
        {
            Country_SuperpowerHighlight highlight = Highlight(false);
            // IsOn starts at the opposite value, so the step has to change it for the assertion to
            // pass.
            highlight.m_animator.SetBool("IsOn", !bOn);
            scene.World.m_PhasingPlayer = phasing;
            scene.Step(0.1f);
            Assert.Equal(bOn, highlight.m_animator.GetBool("IsOn"));
        }
    }

    [Fact]
    public void TurnHighlight_NoGameWorldKeepsTheLastState()
    {
        using (TestScene scene = new TestScene())
        {
            Country_SuperpowerHighlight highlight = Highlight(true);
            scene.World.m_PhasingPlayer = 2;
            scene.Step(0.1f);
            scene.World.m_PhasingPlayer = 1;
            // With the game world removed, the step leaves IsOn on, even though the phasing player
            // is now 1.
            scene.Game.m_GameWorld = null;
            scene.Step(0.1f);
            Assert.True(highlight.m_animator.GetBool("IsOn"));
        }
    }
}
