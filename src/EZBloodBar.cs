/*
 * Shows a health fraction in [0,1] as two sprites: _up snaps to the new value through ReCalUp
 * while _center trails toward it in LateUpdate, leaving a lagging damage strip. Ordinary bars
 * follow an anchor by projecting it from the main camera into UI-camera space each frame. The
 * _dragonBloodBar variant stays where it is placed, flashes _headRed on damage, plays a fill-up
 * started by SetFullHp, and shows _dead instead of going back to the pool.
 */
using UnityEngine;

public class EZBloodBar : MonoBehaviour
{
	public PackedSprite _down;
	public PackedSprite _center;
	public PackedSprite _up;
	public PackedSprite _dead;
	public float _depth = 1000f;
	private Vector2 _centerSize;
	private Vector2 _upSize;
	private Vector2 _tmpSize = Vector2.zero;
	private Camera _mainCamera;
	private Camera _uiCamera;
	private Transform _transform;
	private Transform _anchor;
	private float _target;
	private float _current;
	public bool _dragonBloodBar;
	private bool _headFlashFlag;
	public PackedSprite _headRed;
	private float _headTimer = 0.2f;
	private float _headAlpha = 0.45f;
	private float _headSpeed;
	private bool _isUp;
	private bool _enable = true;
	public Transform Anchor
	{
		get
		{
			return this._anchor;
		}
		set
		{
			this._anchor = value;
		}
	}
	/// <summary>
	/// Starts a flash only if none is running. Alpha climbs at _headSpeed (0.45 / 0.2 = 2.25 per
	/// second) and reaches 0.45 in 0.2 s. LateUpdate then reverses it back to 0 over another 0.2 s
	/// and clears the flag.
	/// </summary>
	public void HeadFlash(bool active)
	{
		if (!this._headFlashFlag)
		{
			this._headFlashFlag = true;
			Color color = Color.white;
			color.a = 0f;
			this._headRed.Color = color;
			this._headSpeed = this._headAlpha / this._headTimer;
		}
	}
	public void SetHudParent(Transform parent)
	{
		this._dead.Hide(true);
		base.transform.parent = parent;
		base.transform.localPosition = Vector3.zero;
		base.transform.localRotation = Quaternion.identity;
		base.transform.localScale = new Vector3(1f, 1f, 1f);
	}
	public bool Enable
	{
		get
		{
			return this._enable;
		}
		set
		{
			this._enable = value;
			base.gameObject.SetActiveRecursively(this._enable);
		}
	}
	private void Awake()
	{
		this._transform = base.transform;
		this._mainCamera = Camera.mainCamera;
		this._uiCamera = UIManager.mainCamera;
		this._centerSize.x = this._center.width;
		this._centerSize.y = this._center.height;
		this._upSize.x = this._up.width;
		this._upSize.y = this._up.height;
		this._isUp = false;
		if (this._headRed != null)
		{
			Color color = Color.white;
			color.a = 0f;
			this._headRed.Color = color;
		}
	}
	/// <summary>
	/// Starts the boss bar's fill-up: _current becomes 0.01 and _target 1, so LateUpdate grows both
	/// bars by 0.5 per second, which takes about 1.98 s. Only the dragon branch of LateUpdate reads
	/// _isUp.
	/// </summary>
	public void SetFullHp()
	{
		this.SetValue(0.01f);
		this._target = 1f;
		this._isUp = true;
	}
	public void ChangeValue(float toTarget)
	{
		if (toTarget <= 0f)
		{
			toTarget = 0f;
		}
		if (toTarget > 1f)
		{
			toTarget = 1f;
		}
		if (this._dragonBloodBar && toTarget < this._current)
		{
			this.HeadFlash(true);
		}
		this._target = toTarget;
		this.ReCalUp();
	}
	/// <summary>
	/// Unlike ChangeValue, this moves the displayed value too, so the trailing strip jumps with no
	/// lag.
	/// </summary>
	public void SetValue(float toTarget)
	{
		if (toTarget <= 0f)
		{
			toTarget = 0f;
		}
		if (toTarget > 1f)
		{
			toTarget = 1f;
		}
		this._current = (this._target = toTarget);
		this.ReCalUp();
	}
	public void ReCalUp()
	{
		// The stored full size is copied first so it is never modified; only x scales, so a value
		// of 0.3 gives a strip 30% as wide at full height.
		this._tmpSize = this._upSize;
		this._tmpSize.x = this._tmpSize.x * this._target;
		this._up.SetSize(this._tmpSize.x, this._tmpSize.y);
	}
	public void OwnerDie()
	{
		if (this._dragonBloodBar)
		{
			this._dead.Hide(false);
		}
	}
	/// <summary>
	/// A boss bar stays on screen showing the death sprite; other bars go back to the pool when one
	/// exists, and otherwise stay where they are.
	/// </summary>
	public void Dismiss()
	{
		if (this._dragonBloodBar)
		{
			this._dead.Hide(false);
			return;
		}
		if (GameObjectPool.Instance != null)
		{
			GameObjectPool.Instance.Release(base.gameObject);
		}
	}
	private void LateUpdate()
	{
		if (this._dragonBloodBar)
		{
			if (this._headFlashFlag)
			{
				Color color = this._headRed.Color;
				color.a += Time.deltaTime * this._headSpeed;
				if (color.a > this._headAlpha)
				{
					color.a = this._headAlpha;
					this._headSpeed *= -1f;
				}
				if (color.a < 0f)
				{
					color.a = 0f;
					this._headFlashFlag = false;
				}
				this._headRed.Color = color;
			}
			if (this._isUp)
			{
				this._current += Time.deltaTime * 0.5f;
				if (this._current >= this._target)
				{
					this._current = this._target;
					this._isUp = false;
				}
				this._tmpSize = this._centerSize;
				this._tmpSize.x = this._tmpSize.x * this._current;
				this._center.SetSize(this._tmpSize.x, this._tmpSize.y);
				this._tmpSize = this._upSize;
				this._tmpSize.x = this._tmpSize.x * this._current;
				this._up.SetSize(this._tmpSize.x, this._tmpSize.y);
				return;
			}
			// A Lerp factor of deltaTime*2 closes a share of the gap each frame, so the strip
			// slows near the target; stopping within 0.005 avoids endless tiny resizes.
			if (Mathf.Abs(this._current - this._target) > 0.005f)
			{
				this._current = Mathf.Lerp(this._current, this._target, Time.deltaTime * 2f);
				this._tmpSize = this._centerSize;
				this._tmpSize.x = this._tmpSize.x * this._current;
				this._center.SetSize(this._tmpSize.x, this._tmpSize.y);
				return;
			}
			if (this._target <= 0f)
			{
				this._center.Hide(true);
				return;
			}
		}
		else if (this._mainCamera != null && this._uiCamera != null && this._anchor != null)
		{
			if (this._target <= 0f)
			{
				base.gameObject.SetActiveRecursively(false);
			}
			if (Mathf.Abs(this._current - this._target) > 0.005f)
			{
				this._current = Mathf.Lerp(this._current, this._target, Time.deltaTime * 2f);
				this._tmpSize = this._centerSize;
				this._tmpSize.x = this._tmpSize.x * this._current;
				this._center.SetSize(this._tmpSize.x, this._tmpSize.y);
			}
			Vector3 point = this._mainCamera.WorldToViewportPoint(this._anchor.position);
			// A negative z means the anchor is behind the main camera, where the projection would
			// mirror onto the screen, so the bar is moved outside the 0 to 1 viewport range
			// instead.
			if (point.z < 0f)
			{
				point.x = -2f;
				point.y = -2f;
			}
			point.z = this._depth;
			this._transform.position = this._uiCamera.ViewportToWorldPoint(point);
		}
	}
}
