// Stand-in for Unity's Texture2D: a blank picture of the given size.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
