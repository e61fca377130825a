// Stand-in for EZ GUI's AutoSpriteBase, no drawing: frame animations are not run; an animation
// started with PlayAnim counts as playing until StopAnim.
public class AutoSpriteBase : SpriteBase
{
    bool animating;

    public void PlayAnim(int index)
    {
        animating = true;
    }

    public void PlayAnim(int index, int frame)
    {
        animating = true;
    }

    public void StopAnim()
    {
        animating = false;
    }

    public bool IsAnimating()
    {
        return animating;
    }
}
