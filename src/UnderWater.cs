/*
 * The full-screen underwater blur on the combat camera. CameraController switches it through
 * IsEnabled and keeps the component enabled to match. There is no renderer: it only holds the
 * switch.
 */
using UnityEngine;

public class UnderWater : MonoBehaviour
{
    public bool IsEnabled { get; set; }
}
