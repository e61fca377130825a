/*
 * Camera shake settings asset that CameraController holds for its scene. The shakes themselves are
 * named clips on the camera's animation, played by ShakeCamera, so nothing is read from it.
 */
using UnityEngine;

public class ShakeData : ScriptableObject
{
}
