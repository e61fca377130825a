/*
 * Keeps an enemy's name label over its anchor by projecting the anchor from the main camera into
 * UI-camera space each frame. It hides the text once the owning ActionController is no longer
 * alive.
 */
using UnityEngine;

public class MonsterName : MonoBehaviour
{
	public SpriteText _name;
	public float _depth = 180f;
	private Camera _mainCamera;
	private Camera _uiCamera;
	private Transform _transform;
	private ActionController _enemy;
	private Transform _anchor;
	public Transform Anchor
	{
		get
		{
			return this._anchor;
		}
		set
		{
			this._anchor = value;
			// The anchor must have a parent, whose ActionController supplies the alive check.
			this._enemy = this._anchor.parent.gameObject.GetComponent<ActionController>();
		}
	}
	private void Awake()
	{
		this._transform = base.transform;
		this._mainCamera = Camera.mainCamera;
		this._uiCamera = UIManager.mainCamera;
	}
	public void SetName(string name)
	{
		this._name.Text = name;
		this._name.Hide(false);
	}
	public void Dismiss()
	{
		// These are cleared before pooling so a reused label does not keep tracking the old enemy.
		this._enemy = null;
		this._anchor = null;
		if (GameObjectPool.Instance != null)
		{
			GameObjectPool.Instance.Release(base.gameObject);
		}
	}
	private void LateUpdate()
	{
		if (this._mainCamera != null && this._uiCamera != null && this._anchor != null)
		{
			if (this._enemy != null && !this._enemy.IsAlive)
			{
				this._name.Hide(true);
			}
			Vector3 point = this._mainCamera.WorldToViewportPoint(this._anchor.position);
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
