/*
 * Drives the battle camera rig once per LateUpdate. The active FeatureCamera first writes a
 * target-relative offset, field of view and clip planes, blending from the previous camera while a
 * SetFeatureCamera transition runs. An active SkillCamera then rotates and pushes that offset, and
 * finally the rig is aimed and moved onto the followed target's position. The mode flags decide
 * which of the default, arena or over-the-shoulder cameras and skill lists apply, and ShakeCamera
 * plays timed shake clips on the inner camera.
 */
using System;
using UnityEngine;

public class CameraController : MonoBehaviour
{
	// Camera states for CombatController's camera calls, as EW_CAMERA_TYPE values; the sub type is the blend time in seconds.
	public enum StateType { eNormal = (int)EW_CAMERA_TYPE.NORMAL, eFocus = (int)EW_CAMERA_TYPE.FOCUS_OBJ }
	public enum StateSubType { eCameraTrigger_Focus = 2 }
	protected static CameraController _instance = null;
	protected Camera _coreCamera;
	private Transform thisTransform;
	protected FeatureCamera _currentCamera;
	protected FeatureCamera _oldCamera;
	public FeatureCamera DefaultCamera;
	public FeatureCamera The3rdRoleCamera;
	public FeatureCamera DefaultCamera_Arena;
	protected float _timer;
	protected float _duration;
	protected GameObject _callbackTarget;
	protected string _callbackname = string.Empty;
	protected SkillCamera _skillCamera;
	protected float _skillTime;
	protected SkillCamera _lastSkillCamera;
	public SkillCameraList skillCamera;
	public SkillCameraList skillCameraThe3rdRoleView;
	public SkillCameraList skillCamera_Arena;
	protected SkillCamera _defaultSkillCamera;
	public bool Is3rdRoleCameraEnabled { get; set; }
	public bool IsCameraArenaEnabled { get; set; }
	public bool IsCameraTransforming { get; set; }
	public ShakeData shakeData;
	protected ShakeCamera _shakeCamera;
	protected float _fovFactor;
	/// <summary>
	/// Reads false when no UnderWater component was found on the camera; setting it then does
	/// nothing.
	/// </summary>
	public bool IsFullScreenEffectEnabled
	{
		get
		{
			return this.underWaterEffect && this.underWaterEffect.IsEnabled;
		}
		set
		{
			if (this.underWaterEffect)
			{
				this.underWaterEffect.IsEnabled = value;
			}
		}
	}
	public static CameraController Inst()
	{
		if (CameraController._instance == null)
		{
			CameraController._instance = (UnityEngine.Object.FindObjectOfType(typeof(CameraController)) as CameraController);
		}
		return CameraController._instance;
	}
	private void OnDestroy()
	{
		CameraController._instance = null;
	}
	protected Animation _preserveEffect;
	public Camera MainCamera
	{
		get
		{
			return this._coreCamera;
		}
	}
	public void StartPreserveEffect()
	{
		this._preserveEffect.Play("shake3_loop");
	}
	public void StopPreserveEffect()
	{
		this._preserveEffect.Stop();
	}
	private void Awake()
	{
		this.IsCameraArenaEnabled = false;
		this.Is3rdRoleCameraEnabled = false;
		this.IsCameraTransforming = false;
	}
	private void Start()
	{
		this.thisTransform = base.transform;
		if (CombatController.Instance._playerspawn)
		{
			SpawnPointInfo component = CombatController.Instance._playerspawn.GetComponent<SpawnPointInfo>();
			if (component)
			{
				this._rotationOffsetAngle = component._spawnFaceToAngle;
			}
		}
		// Start requires a cameraeffect child with an Animation, a child Camera, and an Animation
		// on that camera whose default clip becomes the shake's idle clip.
		this._preserveEffect = base.gameObject.transform.FindChild("cameraeffect").gameObject.GetComponent<Animation>();
		this._coreCamera = base.GetComponentInChildren<Camera>();
		this._timer = 0f;
		this._duration = 1000f;
		this._shakeCamera = new ShakeCamera();
		this._shakeCamera.SetAnim(this._coreCamera.gameObject.animation, this._coreCamera.gameObject.animation.clip.name);
		if (!this.Is3rdRoleCameraEnabled)
		{
			if (!this.IsCameraArenaEnabled)
			{
				this._currentCamera = this.DefaultCamera;
			}
			else
			{
				this._currentCamera = this.DefaultCamera_Arena;
			}
		}
		else
		{
			this._currentCamera = this.The3rdRoleCamera;
			Quaternion rotation = Quaternion.AngleAxis(-45f, this.The3rdRoleCamera.Target.root.up);
			this.thisTransform.rotation = rotation;
		}
		this._oldCamera = null;
		// The factor is multiplied into the field of view at the end of every UpdateInternal; each
		// frame sets fov afresh first, so the factor does not compound.
		this._fovFactor = GameManager.Instance.GetFovFactor();
		if (RenderSettings.skybox != null)
		{
			this._coreCamera.clearFlags = CameraClearFlags.Skybox;
		}
		else
		{
			this._coreCamera.clearFlags = CameraClearFlags.SolidColor;
			this._coreCamera.backgroundColor = RenderSettings.fogColor;
		}
		int deviceLevel = GameManager.Instance.GetDeviceLevel();
		int lowLayer = LayerMask.NameToLayer("LOD_low");
		int highLayer = LayerMask.NameToLayer("LOD_high");
		// Both LOD layers are cleared, then exactly one is turned on: a device level of 2 or below
		// sees LOD_low, and level 3 sees LOD_high.
		this._coreCamera.cullingMask &= ~((1 << lowLayer) | (1 << highLayer));
		if (deviceLevel <= 2)
		{
			this._coreCamera.cullingMask |= (1 << lowLayer);
		}
		else
		{
			this._coreCamera.cullingMask |= (1 << highLayer);
		}
		// A neutral pose with no rotation or radius and the default field of view, used as the
		// starting pose when a skill camera begins while none is active.
		this._defaultSkillCamera = new SkillCamera();
		this._defaultSkillCamera._cameraName = "last skill camera";
		this._defaultSkillCamera._fadeIn = 0f;
		this._defaultSkillCamera._last = 0f;
		this._defaultSkillCamera._fadeOut = 0f;
		this._defaultSkillCamera._horizontalRotation = 0f;
		this._defaultSkillCamera._verticalRotation = 0f;
		this._defaultSkillCamera._radius = 0f;
		this._defaultSkillCamera._fieldOfView = this.DefaultCamera.FieldOfView;
		this._defaultSkillCamera._shakeEffect = string.Empty;
		this._defaultSkillCamera._shakeTime = 0f;
		this.underWaterEffect = (this._coreCamera.GetComponent("UnderWater") as UnderWater);
	}
	private UnderWater underWaterEffect;
	private void LateUpdate()
	{
		if (this.underWaterEffect)
		{
			this.underWaterEffect.enabled = this.IsFullScreenEffectEnabled;
		}
		if (this._currentCamera != null && this._currentCamera.Target != null)
		{
			this.UpdateInternal(Time.deltaTime);
		}
		this._shakeCamera.Update(Time.deltaTime);
	}
	private void UpdateInternal(float deltaTime)
	{
		// The local offset is added to this focus point at the end; during a transition the point
		// slides from the old camera's target to the new one.
		Vector3 position = this._currentCamera.Target.position;
		if (this._oldCamera == null)
		{
			this._currentCamera.UpdateLocal(ref this._coreCamera, ref this.thisTransform);
		}
		else
		{
			this._timer += deltaTime;
			// The blend weight is timer over duration, capped at 1, so a 2 s transition is half
			// done after 1 s; a zero duration finishes on the first frame with a positive
			// deltaTime.
			float blend = Mathf.Min(this._timer / this._duration, 1f);
			this._currentCamera.UpdateLocal(blend, this._oldCamera, ref this._coreCamera, ref this.thisTransform);
			position = Vector3.Lerp(this._oldCamera.Target.position, position, blend);
			if (blend >= 1f)
			{
				this.IsCameraTransforming = false;
				// Clearing _oldCamera ends the blend, so the callback is sent by SendMessage once
				// per transition.
				this._oldCamera = null;
				if (this._callbackTarget != null && this._callbackname != null)
				{
					this._callbackTarget.SendMessage(this._callbackname);
				}
			}
		}
		// Skill moves run only on the three default cameras and not during a transition, so they
		// do not compete with a feature-camera blend.
		if (this._skillCamera != null && (this._currentCamera == this.DefaultCamera || this._currentCamera == this.The3rdRoleCamera || this._currentCamera == this.DefaultCamera_Arena) && !this.IsCameraTransforming)
		{
			this._skillTime += deltaTime;
			// This is the time past the fade-in plus the hold. For fadeIn 0.5, last 1 and fadeOut
			// 0.5, the weight is 0.5 at 0.25 s, 1 from 0.5 s to 1.5 s, 0.5 again at 1.75 s, and
			// the skill camera ends at 2 s.
			float timePastHold = this._skillTime - this._skillCamera._fadeIn - this._skillCamera._last;
			if (timePastHold <= 0f)
			{
				float fadeInWeight = Mathf.Min(this._skillTime / this._skillCamera._fadeIn, 1f);
				// The fade-in blends every parameter from the previous skill camera's pose; the
				// fade-out only scales this camera's own parameters toward zero.
				this._skillCamera.RunCamera(fadeInWeight, ref this._coreCamera, ref this.thisTransform, this._lastSkillCamera);
			}
			else
			{
				float fadeOutWeight = 1f - Mathf.Min(timePastHold / this._skillCamera._fadeOut, 1f);
				this._skillCamera.RunCamera(fadeOutWeight, ref this._coreCamera, ref this.thisTransform);
				if (timePastHold >= this._skillCamera._fadeOut)
				{
					// Ending the skill move also cuts any shake it started.
					this._skillCamera = null;
					this._shakeCamera.StopShake();
				}
			}
		}
		if (!this.Is3rdRoleCameraEnabled)
		{
			// The position here is still the target-relative offset, so looking at the origin aims
			// the camera back along that offset; adding the focus point afterwards moves the
			// camera without changing that aim.
			this.thisTransform.LookAt(Vector3.zero);
			this.thisTransform.position += position;
		}
		else
		{
			if (this.IsCameraTransforming)
			{
				this.thisTransform.LookAt(Vector3.zero);
				this.thisTransform.position += position;
				this.UpdateRotationToFollowPlayer(this._timer / this._duration);
			}
			else
			{
				// Once the over-the-shoulder view has settled, only the position follows; the
				// rotation stays as it was last set.
				this.thisTransform.position += position;
			}
		}
		this._coreCamera.fov *= this._fovFactor;
		if (SceneSettings.g_lightInfo != null && SceneSettings.g_lightInfo._projectCamera != null && SceneSettings.g_lightInfo._projectCamera.enabled)
		{
			SceneSettings.g_lightInfo._projectCamNode.position = position;
		}
	}
	protected float _rotationOffsetAngle;
	/// <summary>
	/// Eases the rotation toward a yaw of _rotationOffsetAngle about world up, and rotates the
	/// offset from the target by the same yaw, with Mathf.Deg2Rad converting degrees to radians. The
	/// formula matches Quaternion.AngleAxis about up, so (1,0,0) maps to (cos a, 0, -sin a). It
	/// runs after LookAt has reset the pose in the same frame, so percent is the share of the way
	/// toward the yawed pose.
	/// </summary>
	public void UpdateRotationToFollowPlayer(float percent)
	{
		Quaternion targetRotation = Quaternion.AngleAxis(this._rotationOffsetAngle, Vector3.up);
		this.thisTransform.rotation = Quaternion.Lerp(this.thisTransform.rotation, targetRotation, percent);
		Vector3 offset = this.thisTransform.position - this._currentCamera.Target.position;
		float radians = Mathf.Deg2Rad * this._rotationOffsetAngle;
		Vector3 yawedOffset = Vector3.one;
		yawedOffset.x = offset.x * Mathf.Cos(radians) + offset.z * Mathf.Sin(radians);
		yawedOffset.z = -offset.x * Mathf.Sin(radians) + offset.z * Mathf.Cos(radians);
		yawedOffset.y = offset.y;
		Vector3 targetPosition = this._currentCamera.Target.position + yawedOffset;
		this.thisTransform.position = Vector3.Lerp(this.thisTransform.position, targetPosition, percent);
	}
	public void SetSkillCamera(SkillCamera camera)
	{
		// The previous pose is the skill camera still running, if any, and otherwise the neutral
		// default, so an interrupted move blends on from it.
		this._lastSkillCamera = ((this._skillCamera != null) ? this._skillCamera : this._defaultSkillCamera);
		this._skillCamera = camera;
		this._skillTime = 0f;
	}
	/// <summary>
	/// The index selects from the list for the current mode and must lie within that array; any
	/// shake already playing is stopped first.
	/// </summary>
	public void SetCameraAnimation(int index)
	{
		SkillCamera skillCamera;
		if (!this.Is3rdRoleCameraEnabled)
		{
			if (!this.IsCameraArenaEnabled)
			{
				skillCamera = this.skillCamera._skillCameraList[index];
			}
			else
			{
				skillCamera = this.skillCamera_Arena._skillCameraList[index];
			}
		}
		else
		{
			skillCamera = this.skillCameraThe3rdRoleView._skillCameraList[index];
		}
		this._shakeCamera.StopShake();
		// A negative fade-in skips the camera move and leaves only the shake, if there is one.
		if (skillCamera._fadeIn >= 0f)
		{
			this.SetSkillCamera(skillCamera);
		}
		if (skillCamera._shakeEffect != string.Empty)
		{
			this._shakeCamera.Shake(skillCamera._shakeEffect, skillCamera._shakeTime, 1f);
		}
	}
	public void SetCameraAnimationByName(string cameraName)
	{
		int index = 0;
		bool found = false;
		SkillCameraList skillCameraList;
		if (!this.Is3rdRoleCameraEnabled)
		{
			if (!this.IsCameraArenaEnabled)
			{
				skillCameraList = this.skillCamera;
			}
			else
			{
				skillCameraList = this.skillCamera_Arena;
			}
		}
		else
		{
			skillCameraList = this.skillCameraThe3rdRoleView;
		}
		for (int i = 0; i < skillCameraList._skillCameraList.Length; i++)
		{
			if (skillCameraList._skillCameraList[i]._cameraName == cameraName)
			{
				index = i;
				found = true;
				break;
			}
		}
		if (found)
		{
			this.SetCameraAnimation(index);
		}
		else
		{
			Debug.LogError("Skill camera [" + cameraName + "] is not exist!");
		}
	}
	public void FinishCameraAnimation()
	{
		if (this._skillCamera != null)
		{
			// Jumping to the end of the hold starts the fade-out on the next update instead of
			// cutting the move off.
			this._skillTime = this._skillCamera._fadeIn + this._skillCamera._last;
		}
		this._shakeCamera.StopShake();
	}
	public void SetFeatureCamera(FeatureCamera camera, float duration, GameObject target, string CALLBACK)
	{
		// Asking for the camera that is already active returns at once, so no callback is sent.
		if (this._currentCamera == camera)
		{
			return;
		}
		this._oldCamera = this._currentCamera;
		// Null selects the default camera for the current mode flags.
		if (camera == null)
		{
			if (!this.Is3rdRoleCameraEnabled)
			{
				if (this.IsCameraArenaEnabled)
				{
					this._currentCamera = this.DefaultCamera_Arena;
				}
				else
				{
					this._currentCamera = this.DefaultCamera;
				}
			}
			else
			{
				this._currentCamera = this.The3rdRoleCamera;
			}
		}
		else
		{
			this._currentCamera = camera;
		}
		this._duration = duration;
		this._timer = 0f;
		this._callbackTarget = target;
		this._callbackname = CALLBACK;
	}
	public void PreviewSkillCamera(int index)
	{
		this.SetCameraAnimation(index);
	}
	public void PreviewUpdate(float deltaTime)
	{
		// This skips LateUpdate's null check, so the current camera and its Target must already be
		// set.
		this.UpdateInternal(deltaTime);
	}
	public void SetTarget(Transform target)
	{
		this.DefaultCamera.Target = target;
		this.DefaultCamera_Arena.Target = target;
		this.The3rdRoleCamera.Target = target;
	}
	public void ChangeToThe3rdRoleView(int interval)
	{
		this.Is3rdRoleCameraEnabled = true;
		this.IsCameraTransforming = true;
		// The player's input is switched back on only when this transition's callback runs.
		CameraController.Inst().SetFeatureCamera(CameraController.Inst().The3rdRoleCamera, (float)interval, base.gameObject, "OnThe3rdRoleViewChanged");
	}
	private void OnThe3rdRoleViewChanged()
	{
		CombatController.Instance.PlayerAcceptInput = true;
	}
	public void ChangeToDefaultView(int interval)
	{
		this.Is3rdRoleCameraEnabled = false;
		CameraController.Inst().SetFeatureCamera(CameraController.Inst().DefaultCamera, (float)interval, base.gameObject, "OnDefaultViewChanged");
	}
	public void ChangeToDefaultArenaView(int interval)
	{
		this.Is3rdRoleCameraEnabled = false;
		CameraController.Inst().SetFeatureCamera(CameraController.Inst().DefaultCamera_Arena, (float)interval, base.gameObject, "OnDefaultViewArenaChanged");
	}
	private void OnDefaultViewChanged()
	{
	}
	private void OnDefaultViewArenaChanged()
	{
	}
}
