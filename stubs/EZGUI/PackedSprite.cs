// Stand-in for EZ GUI's PackedSprite, no drawing: an animated sprite (see AutoSpriteBase).
public class PackedSprite : AutoSpriteBase
{
}
