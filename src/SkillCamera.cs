/*
 * Describes a timed camera move (fade-in, hold and fade-out) as a yaw, a pitch, a radius push and
 * a field of view, applied to the rig's target-relative offset at a weight from 0 to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillCamera
{
	public string _cameraName;
	public float _fadeIn;
	public float _last;
	public float _fadeOut;
	public float _horizontalRotation;
	public float _verticalRotation;
	public float _radius;
	public float _fieldOfView;
	public string _shakeEffect;
	public float _shakeTime;
	private void Start()
	{
	}
	public void RunCamera(float percent, ref Camera cam, ref Transform trans)
	{
		Vector3 offset = trans.position;
		offset = Quaternion.AngleAxis(this._horizontalRotation * percent, Vector3.up) * offset;
		// Pitch turns about the horizontal axis perpendicular to the already yawed offset, so it
		// tilts the camera up or down around the target.
		offset = Quaternion.AngleAxis(this._verticalRotation * percent, Vector3.Cross(Vector3.up, offset.normalized)) * offset;
		offset += offset.normalized * (this._radius * percent);
		trans.position = offset;
		cam.fov = Mathf.Lerp(cam.fov, this._fieldOfView, percent);
	}
	public void RunCamera(float percent, ref Camera cam, ref Transform trans, SkillCamera lastCam)
	{
		Vector3 offset = trans.position;
		// Each parameter is interpolated from lastCam to this camera; with 0 and 30 degrees of yaw
		// at weight 0.5, the turn is 15 degrees.
		offset = Quaternion.AngleAxis(this._horizontalRotation * percent + lastCam._horizontalRotation * (1f - percent), Vector3.up) * offset;
		offset = Quaternion.AngleAxis(this._verticalRotation * percent + lastCam._verticalRotation * (1f - percent), Vector3.Cross(Vector3.up, offset.normalized)) * offset;
		offset += offset.normalized * (this._radius * percent + lastCam._radius * (1f - percent));
		trans.position = offset;
		cam.fov = Mathf.Lerp(lastCam._fieldOfView, this._fieldOfView, percent);
	}
}
