/*
 * Starts a preview of the skill camera named PrevewSkill once, as soon as the controller and its
 * default skill list exist.
 */
using UnityEngine;

public class SkillCameraEditorScene : MonoBehaviour
{
	public CameraController Controller;
	public string PrevewSkill;
	protected bool isStarted;
	private void Start()
	{
		this.isStarted = false;
	}
	private void Update()
	{
		if (!this.isStarted && this.Controller != null && this.Controller.skillCamera != null && this.Controller.skillCamera._skillCameraList != null)
		{
			int index = this.Controller.skillCamera.GetIndex(this.PrevewSkill);
			this.Controller.PreviewSkillCamera(index);
			this.isStarted = true;
		}
	}
}
