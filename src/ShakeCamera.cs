/*
 * Plays a named shake clip on the camera's Animation for a set time, then returns to the idle
 * clip; SetAnim must be called before Shake or StopShake.
 */
using UnityEngine;

public class ShakeCamera
{
	protected Animation _anim;
	protected float _duration;
	protected float _tick;
	protected string _idle;
	public void SetAnim(Animation anim, string defaultAnim)
	{
		this._anim = anim;
		this._idle = defaultAnim;
	}
	public void Shake(string anim, float duration, float scale)
	{
		this._anim.gameObject.transform.localScale = Vector3.one * scale;
		this._anim.Play(anim);
		this._duration = duration;
		this._tick = 0f;
	}
	public void Update(float deltaTime)
	{
		if (this._duration > 0f)
		{
			this._tick += deltaTime;
			if (this._duration <= this._tick)
			{
				this.StopShake();
			}
		}
	}
	public void StopShake()
	{
		// A value of -1 disarms the timer in Update; a shake started with a duration of zero or
		// less runs until StopShake is called.
		this._duration = -1f;
		this._anim.gameObject.transform.localScale = Vector3.one;
		this._anim.Play(this._idle);
	}
}
