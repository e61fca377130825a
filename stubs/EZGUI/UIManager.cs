// Stand-in for EZ GUI's UIManager, no input or drawing: names the camera the UI is seen through.
// mainCamera is the uiCamera of the UIManager in the scene (or the Camera on its object), null
// when there is none.
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public Camera uiCamera;

    public static Camera mainCamera
    {
        get
        {
            UIManager manager = (UIManager)FindObjectOfType(typeof(UIManager));
            if (manager == null)
                return null;
            return manager.uiCamera != null ? manager.uiCamera : manager.GetComponent<Camera>();
        }
    }
}
