// Stand-in for EZ GUI's SpriteBase, no drawing: a SpriteRoot as the game uses it.
public class SpriteBase : SpriteRoot
{
}
