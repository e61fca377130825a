/*
 * Holds one camera preset: a target-relative rig offset, a field of view and near/far clip planes.
 * CameraController applies it either directly or blended from another preset by a weight from 0 to
 * 1.
 */
using UnityEngine;

public class FeatureCamera : MonoBehaviour
{
	public Vector3 Translation;
	public float FieldOfView;
	public Vector2 ClipPlanes;
	public Transform Target;
	private void Start()
	{
	}
	public void UpdateLocal(float percent, FeatureCamera fromTrans, ref Camera cam, ref Transform targetTrans)
	{
		// Each value is linear in percent; at 0.5, blending a field of view of 60 to 40 gives 50.
		targetTrans.position = Vector3.Lerp(fromTrans.Translation, this.Translation, percent);
		cam.fov = Mathf.Lerp(fromTrans.FieldOfView, this.FieldOfView, percent);
		cam.nearClipPlane = Mathf.Lerp(fromTrans.ClipPlanes.x, this.ClipPlanes.x, percent);
		cam.farClipPlane = Mathf.Lerp(fromTrans.ClipPlanes.y, this.ClipPlanes.y, percent);
	}
	public void UpdateLocal(ref Camera cam, ref Transform targetTrans)
	{
		targetTrans.position = this.Translation;
		cam.fov = this.FieldOfView;
		cam.nearClipPlane = this.ClipPlanes.x;
		cam.farClipPlane = this.ClipPlanes.y;
	}
}
