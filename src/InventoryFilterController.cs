/*
 * Builds a grid of nine category buttons inside a toggleable filter panel and wires each one, by
 * method name, to a jump method on InventoryController. A separate toggle button shows or hides
 * the panel. Start creates the buttons and leaves the panel dismissed. Each time the panel opens,
 * it re-reads InventoryController's filter array and greys out categories marked -1.
 */
using UnityEngine;

public class InventoryFilterController : MonoBehaviour {
	public UIPanelBase _filterPanel;
	public UIButton[] _filterButtons;
	public UIButton _filterButton;
	public Transform _originPos;
	public GameObject _filterButtonPrefab;

	private static InventoryFilterController _instance = null;
	/// <summary>
	/// The instance is looked up lazily with FindObjectOfType. The !_instance test also catches a
	/// destroyed Unity object that does not yet compare equal to null, and OnDestroy clears the
	/// cache.
	/// </summary>
	public static InventoryFilterController Instance {
		get {
			if (null == _instance || !_instance) {
				_instance = FindObjectOfType(typeof(InventoryFilterController)) as InventoryFilterController;
			}
			
			return _instance;
		}
	}
	
	void OnDestroy() {
		_instance = null;
	}

	//===================Val========================//
	bool _isFilterShowing = false;

	void Start() {
		_filterButton.scriptWithMethodToInvoke = this;
		_filterButton.methodToInvoke = "FilterButtonTaped";
		
		int num = 9;
		_filterButtons = new UIButton[num];
		for (int i = 0; i < num; ++i) {
			GameObject buttonGo = Instantiate(_filterButtonPrefab) as GameObject;
			UIButton button = buttonGo.GetComponent<UIButton>();
			if (button) {
				float width = button.width;
				float height = button.height;
				buttonGo.transform.parent = _filterPanel.transform;
				// Buttons fill columns of six from the panel origin: j is the column and k the
				// row. Button 7 lands at (width, -height), so the nine buttons form one column of
				// six and one of three.
				int j = i / 6;
				int k = i % 6;
				buttonGo.transform.localPosition = new Vector3(0 + j * width, - height * k, -1);
				SetupButton(i, button);
				_filterButtons[i] = button;
			}
		}
		HideFilter();
	}
	
	void Update() {
	}

	/// <summary>
	/// Entry i of the filter array drives button i, so the array order must match the case order in
	/// SetupButton. Start must already have created the buttons.
	/// </summary>
	public void RefreshButtons() {
		int[] inventoryFilter = InventoryController.Instance.InventoryFilter;
		int length = inventoryFilter.Length;
		for (int i = 0; i < length; ++i) {
			if (inventoryFilter[i] == -1) {
				_filterButtons[i].controlIsEnabled = false;
			}
			else {
				_filterButtons[i].controlIsEnabled = true;
			}
		}
	}

	private void SetupButton(int index, UIButton button) {
		// EZ GUI calls the named method on this target when the button is tapped, so each
		// methodToInvoke string must match an InventoryController method. An index past 8 leaves
		// the method name empty.
		button.scriptWithMethodToInvoke = InventoryController.Instance;

		FilterItemController filterItemController = button.gameObject.GetComponent<FilterItemController>();
		string methodStr = string.Empty;
		switch (index) {
		case 0:
			filterItemController.SetText("IDS_FILTER_SINGLE");
			methodStr = "JumpToSingleWeapon";
			break;
		case 1:
			filterItemController.SetText("IDS_FILTER_HEAVY");
			methodStr = "JumpToDoubleWeapon";
			break;
		case 2:
			filterItemController.SetText("IDS_FILTER_HELM");
			methodStr = "JumpToHead";
			break;
		case 3:
			filterItemController.SetText("IDS_FILTER_SHOULDER");
			methodStr = "JumpToShoulder";
			break;
		case 4:
			filterItemController.SetText("IDS_FILTER_CHEST");
			methodStr = "JumpToBreast";
			break;
		case 5:
			filterItemController.SetText("IDS_FILTER_ARMS");
			methodStr = "JumpToArm";
			break;
		case 6:
			filterItemController.SetText("IDS_FILTER_LEGS");
			methodStr = "JumpToLeg";
			break;
		case 7:
			filterItemController.SetText("IDS_FILTER_ELEMENT");
			methodStr = "JumpToElement";
			break;
		case 8:
			filterItemController.SetText("IDS_FILTER_POTIONS");
			methodStr = "JumpToDrug";
			break;
		default:
			break;
		}
		button.methodToInvoke = methodStr;
	}

	public void FilterButtonTaped() {
		if (PluginManager.Instance.IsTapJoyOpen()) {return;}
		if (TutorialManager.Instance.IsTutorialUI) { return; }
		
		SoundManager.Instance.PlaySoundEffect("ui_button_normal03");
		if (_isFilterShowing) {
			HideFilter();
		}
		else {
			ShowFilter();
		}
	}

	public void ShowFilter() {
		RefreshButtons();
		_isFilterShowing = true;
		_filterPanel.BringIn();
	}

	public void HideFilter() {
		_isFilterShowing = false;
		_filterPanel.Dismiss();
	}
}
