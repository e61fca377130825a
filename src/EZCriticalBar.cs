/*
 * Keeps a critical-hit badge pinned over a world-space anchor and pops it in with a growing scale.
 * Show(true) starts a countdown of _UIShowLife seconds. On the next LateUpdate the panel is reset
 * to _startScale and plays the animation for ComboCounter's current critical level. It then grows
 * each frame until _finaleScale and hides when the countdown runs out. Every frame the anchor is
 * projected from the main camera's viewport into the UI camera at _depth.
 */
using UnityEngine;

public class EZCriticalBar : MonoBehaviour {

	static EZCriticalBar _instance = null;
	
	public PackedSprite _criticalPanel;
	Transform _criticalPanelTransform;
	
	Camera _mainCamera;
	Camera _uiCamera;
	Transform _transform;
	Transform _anchor;
	
	public Transform Anchor{
		get{
			return _anchor;
		}
		set{
			_anchor = value;
		}
	}
	
	
	public float _depth = 1000;
	
	public float _UIShowLife;
	float _currUIShowLife;
	
	public float _startScale;
	public float _finaleScale;

	public static EZCriticalBar Instance{
		get{
			// The cached instance is looked up again with FindObjectOfType on first use, or after
			// the component is destroyed and OnDestroy clears it.
			if(_instance == null || !_instance){
				_instance = GameObject.FindObjectOfType(typeof(EZCriticalBar)) as EZCriticalBar;
			}
			return _instance;
		}
	}

	void OnDestroy(){
		_instance = null;
	}

	// Use this for initialization
	void Awake () {
		_transform = transform;
		_criticalPanelTransform = _criticalPanel.transform;
		
		_mainCamera = Camera.mainCamera;
		_uiCamera = UIManager.mainCamera;
	}
	
	void ShowUI(bool show){
		if(show){
			_criticalPanel.Hide(false);
			_criticalPanelTransform.localScale = new Vector3(_startScale, _startScale, 1);
			_criticalPanel.PlayAnim(ComboCounter.Instance.CurrentCriLevel);
		}else{
			_criticalPanel.Hide(true);
		}
	}
	
	
	public void Show(bool isShow){
		if(isShow){
			_currUIShowLife = _UIShowLife;
			// This flag is read by the next LateUpdate, which resets and replays the panel once.
			_showUI = true;
		}else{
			_currUIShowLife = 0;
			_showUI = false;
			ShowUI(false);
		}
	}
	
	bool _showUI;
	// Update is called once per frame
	void LateUpdate () {
		if(_criticalPanelTransform == null) return;
		
		if(_currUIShowLife > 0){
			if(_showUI){
				ShowUI(true);
			}

			_currUIShowLife -= Time.deltaTime;
			if(_currUIShowLife <= 0){
				ShowUI(false);
			}
		}
		
		// The scale grows 0.1 per frame, so going from 0.5 to 1.0 takes five frames.
		if(_criticalPanelTransform.localScale.x < _finaleScale){
			_criticalPanelTransform.localScale += new Vector3(0.1f, 0.1f, 0);
			
			Vector3 position = Vector3.zero;
			// The panel is shifted left by half its scaled width and up by its full scaled height.
			position.x = - _criticalPanel.width/2 * _criticalPanelTransform.localScale.x;
			position.y = _criticalPanel.height * _criticalPanelTransform.localScale.y;
			_criticalPanelTransform.localPosition = position;
		}
		
		// Clearing the flag here makes ShowUI(true) run only on the first frame after Show.
		_showUI = false;
		
		if(_mainCamera != null && _uiCamera != null && _anchor != null){
			Vector3 vec3 = _mainCamera.WorldToViewportPoint(_anchor.position);
			vec3.z = _depth;
			_transform.position = _uiCamera.ViewportToWorldPoint(vec3);
		}
	}
}
