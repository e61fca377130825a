/*
 * Sets up each scene's rendering and audio. Awake sets the skybox, turns off fog on low device
 * levels, starts background music and registers the instance in the static g_lightInfo.
 * BindLightingData runs once a combat player exists. It enables the projection camera according to
 * the shadow level, points every OctMap at the player's "Terrain Light" node, and aims the camera
 * controller at the player's CameraTarget node. OnDestroy clears the static only while it still
 * points to this instance.
 */
using UnityEngine;

[AddComponentMenu("Scene/SceneSettings")]
public class SceneSettings : MonoBehaviour
{
    public Material _skyBox;

    public bool _lightEnable;
    public Color _startColor;
    public Color _endColor;
    public float radius;

    public bool   _isPointLightSource;
	public Transform _lightSource; //用作SplatPrototype depth波光效果的点光或者方向光节点

    public Transform _projectCamNode;
    public Camera _projectCamera; //投影相机
    public bool _isfullScreenEffectEnabled; //是否开启全屏提出去模糊效果
    public Color _fullScreenEffectColor; //全屏效果颜色

    public static SceneSettings g_lightInfo = null;
    public string _bgMusicName;

    void Awake()
    {
        RenderSettings.skybox = _skyBox;
        // Fog is turned off only when GameManager exists and reports device level 2 or lower;
        // otherwise the scene keeps its own fog setting.
        if (GameManager.Instance != null && GameManager.Instance.GetDeviceLevel() <= 2)
        {
            RenderSettings.fog = false;
        }
        g_lightInfo = this;

        // Music starts only when a non-empty name is set, and always at volume 0.7.
        if (SoundManager.Instance != null && _bgMusicName != null && _bgMusicName != string.Empty)
        {
            SoundManager.Instance.PlayBGM(_bgMusicName, 0.7f);
        }
    }
    void OnDestroy()
    {
        // A newer SceneSettings may already have replaced g_lightInfo in its own Awake, so only
        // the instance that is still registered clears it.
        if (this == g_lightInfo)
        {
            g_lightInfo = null;
        }
    }
    /// <summary>
    /// Needs GameManager.Instance and _projectCamera to be set, because the first step uses both
    /// directly.
    /// </summary>
    public void BindLightingData()
    {
        BindPrerenderCamera();
        BindSpotLightPosition();
        BindCameraTarget();
    }
    void BindSpotLightPosition()
    {
        CombatController controller = CombatController.Instance;
        if (controller != null)
        {
            GameObject player = controller.Player;
            if(player != null)
            {
                Transform t = player.transform.Find ("Terrain Light");
                if(t != null)
                {
                    int lightLevel = GameManager.Instance.GetDeviceLevel();
                    // Device level 1 or lower picks "alignedquad" and higher levels pick
                    // "sytlebox". Each OctMap is enabled only when its GameObject name matches,
                    // but every OctMap gets the light node as its Target.
                    string alignedquadGameObjectName = lightLevel <= 1 ? "alignedquad" : "sytlebox";
                    OctMap[] octMaps = FindObjectsOfType(typeof(OctMap)) as OctMap[];
                    foreach(OctMap map in octMaps)
                    {
                        map.enabled = alignedquadGameObjectName == map.name;
                        map.Target = t;
                    }
                }
            }
        }
    }
    //绑定相机镜头
    void BindCameraTarget()
    {
        CombatController controller = CombatController.Instance;
        if (controller != null)
        {
            GameObject player = controller.Player;
            if(player != null)
            {
                Transform target = Utils.GetNode("CameraTarget", player).transform;
                CameraController camera = CameraController.Inst();
                if(target != null && camera != null && target != player)
                {
                    camera.SetTarget(target);
                }
            }
        }
    }
    //设置预渲染的相机
    void BindPrerenderCamera()
    {
        // Shadow level 0 disables the projection camera. Above level 1, and outside dragon levels,
        // the orthographic size grows by 20%, so 10 becomes 12.
        int shadowLevel = GameManager.Instance.GetShadowLevel();
        _projectCamera.enabled = shadowLevel > 0;
		if(shadowLevel > 1 && !GameManager.Instance.IsDragonLevel())
		{
			float size = _projectCamera.orthographicSize;
			_projectCamera.orthographicSize = size * 1.2f;       
        }
    }
}
