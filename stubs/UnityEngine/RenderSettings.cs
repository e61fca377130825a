// Stand-in for Unity's RenderSettings: the scene's fog and skybox settings, kept for whoever reads them.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Material skybox;
    }
}
