// Stand-in for Unity's Shader: a named holder; Find gives a shader of that name. The global LOD is
// kept for whoever reads it.
namespace UnityEngine
{
    public class Shader : Object
    {
        public static int globalMaximumLOD = int.MaxValue;

        public static Shader Find(string name)
        {
            Shader s = new Shader();
            s.name = name;
            return s;
        }
    }
}
