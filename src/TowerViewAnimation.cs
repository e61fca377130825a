/*
 * The camera anchor of the tower selection view. The view can be panned away from where the
 * scene placed it; ResetPosition puts the anchor back before the camera flies to the towers.
 */
using UnityEngine;

public class TowerViewAnimation : MonoBehaviour
{
	private Vector3 _startPosition;
	private Quaternion _startRotation;

	void Awake()
	{
		_startPosition = transform.localPosition;
		_startRotation = transform.localRotation;
	}

	public void ResetPosition()
	{
		transform.localPosition = _startPosition;
		transform.localRotation = _startRotation;
	}
}
