/// <summary>
/// A shadow hero of the clan dungeon; it waits on a set frame until it jumps in.
/// </summary>
public class ShadowHeroLWFSprite : LWFSprite<ShadowHeroAnimations>
{
    public void SetAnimationFrame(int frame)
    {
        SetAnimationFrame(frame, false);
    }
}
