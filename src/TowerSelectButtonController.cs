/*
 * Places one tower or dungeon select button on the world map and keeps it in sync with lock state.
 * RefreshLockStats, run from Start once a game manager exists, decides whether the button is
 * tappable and fills the name and unlock-requirement texts. LateUpdate moves the button every
 * frame so it stays over its map anchor. A tap stores the tower id from the button's Data and
 * opens level selection.
 */
using UnityEngine;

public class TowerSelectButtonController : MonoBehaviour
{
	public UIButton _selectButton;
	
	public string _towerId;
	
	public Transform _anchor;
	
	public SpriteText _towerName;
	public SpriteText _towerUnlockRequirementText;
	
	public PackedSprite _lockIcon;
	
	public bool _isDungeon;
	
	public Camera _mainCamera;
	
	private Camera _uiCamera;
	private Transform _transform;
	
	/// <summary>
	/// Set only by RefreshLockStats; Show and LateUpdate read it to decide whether the button is
	/// usable and whether the lock icon appears.
	/// </summary>
	private bool _locked; 
	
	private void Awake()
	{
		_transform = this.transform;
		_uiCamera = UIManager.mainCamera;
	}
	
	/// <summary>
	/// The "dungeon_05" branch is always tappable and never changes _locked or controlIsEnabled.
	/// Other ids follow the profile's unlock state.
	/// </summary>
	public void RefreshLockStats() 
	{
		if(_towerId == "dungeon_05") {//Boss Rush
			_selectButton.AddInputDelegate(OnButtonTapped);
			_towerName.Text = GameManager.Instance.GetTowerName(_towerId);
			_lockIcon.Hide(true);
			_towerUnlockRequirementText.Text = string.Empty;
			_selectButton.Data = _towerId;
		}
		else
		{
			if (GameManager.Instance.PlayerProfile.IsTowerUnLocked(_towerId))
			{
				_selectButton.controlIsEnabled = true;
				_selectButton.AddInputDelegate(OnButtonTapped);
				
				_selectButton.Data = _towerId;
				
				_locked = false;
				
				_towerUnlockRequirementText.Text = string.Empty;
			}
			else
			{
				TowerData td = GameManager.Instance.GetTowerData(_towerId);
				
				// Dungeons format the requirement text with the unlock level, while towers format
				// it with the name of the preceding tower.
				if (_isDungeon)
				{
					string key1 = LanguageTextManager.GetString(td.unlockDescStringId);
					
					_towerUnlockRequirementText.Text = string.Format(key1, td._unlockLevel);
				}
				else
				{
					string key2 = LanguageTextManager.GetString(td.unlockDescStringId);
			
					string towerName = GameManager.Instance.GetTowerName(td.preTowerId);
					
					_towerUnlockRequirementText.Text = string.Format(key2, towerName);
				}
				
				_locked = true;
				
				// With Data null, OnButtonTapped ignores a tap even if one gets through.
				_selectButton.Data = null;
				
				_selectButton.controlIsEnabled = false;
			}
		}
		
		_towerName.Text = GameManager.Instance.GetTowerName(_towerId);
	}
	
	// Use this for initialization
	void Start()
	{
		if (null != GameManager.Instance)
		{
			RefreshLockStats();
		}
	}
	
	public void Show(bool show)
	{
		if (show)
		{
			_towerUnlockRequirementText.Hide(false);
			_towerName.Hide(false);
			_selectButton.Hide(false);
			_selectButton.controlIsEnabled = !_locked;
			_lockIcon.Hide(!_locked);	
		}
		else
		{
			_towerUnlockRequirementText.Hide(true);
			_towerName.Hide(true);	
			_selectButton.Hide(true);
			_lockIcon.Hide(true);	
			_selectButton.controlIsEnabled = false;
		}
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		if (null != _mainCamera && null != _uiCamera && null != _anchor)
		{
			Vector3 mapPos = _mainCamera.WorldToViewportPoint(_anchor.position);
			
			mapPos.z = 200.0f;
			
			_transform.position = new Vector3(_uiCamera.ViewportToWorldPoint(mapPos).x, 
			                                  _uiCamera.ViewportToWorldPoint(mapPos).y, 
			                                  _transform.position.z);
			
			if (!_locked)
			{
				_selectButton.SetSize(_selectButton.width, _selectButton.height);
			}
		}
	}
	
	/// <summary>
	/// Only TAP events act, and nothing happens without a tower id in Data or a game manager.
	/// </summary>
	public void OnButtonTapped(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			string towerId = (string)ptr.targetObj.Data;

			if (null != towerId && null != GameManager.Instance)
			{
				GameManager.Instance.SelectedTowerId = towerId;
				
				HomeUIController.Instance.GoToLevelSelect();
			}
		}
	}
}
