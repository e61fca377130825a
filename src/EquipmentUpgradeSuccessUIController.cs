/*
 * The result screen of an upgrade: success or failure, the item's picture (with its colour mask)
 * and name, and for weapons and armour the score before and after, the attribute lines and the
 * attribute the forge added. Its OK button goes back to the inventory, moving the UI tutorial on
 * to the store step.
 */
using UnityEngine;

public class EquipmentUpgradeSuccessUIController : MonoBehaviour
{
	public SpriteText _titleText;
	public SpriteText _itemNameText;
	public SpriteText _scoreText;
	public SpriteText _attNameText;
	public SpriteText _attDetailText;
	public Transform _iconAnchor;
	public UIButton _okButton;

	private static EquipmentUpgradeSuccessUIController _instance = null;
	private bool _isSuccess = false;

	public static EquipmentUpgradeSuccessUIController Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(EquipmentUpgradeSuccessUIController)) as EquipmentUpgradeSuccessUIController;
			}
			return _instance;
		}
	}

	public bool IsSuccess
	{
		get { return _isSuccess; }
	}

	void Awake()
	{
		_instance = this;
		if (_okButton != null)
		{
			_okButton.scriptWithMethodToInvoke = this;
			_okButton.methodToInvoke = "OkButtonTapped";
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// displayName is a string id. The icon and mask are taken over: placed under the icon anchor
	/// in place of the previous ones.
	/// </summary>
	public void SetupItem(ItemData.ItemType type, string displayName, int score, int oldScore, string attName,
						  string attDetail, GameObject icon, GameObject maskIcon, bool isWeapon, bool isSuccess)
	{
		_isSuccess = isSuccess;
		SetText(_titleText, LanguageTextManager.GetString(isSuccess ? "IDS_UPGRADE_SUCCESS" : "IDS_UPGRADE_FAILED"));
		SetText(_itemNameText, LanguageTextManager.GetString(displayName));
		bool isEquipment = (type == ItemData.ItemType.Weapon || type == ItemData.ItemType.Armor);
		SetText(_scoreText, isEquipment ? oldScore.ToString() + " > " + score.ToString() : string.Empty);
		SetText(_attNameText, attName);
		SetText(_attDetailText, attDetail);

		if (_iconAnchor != null)
		{
			foreach (string name in new string[] { "icon", "mask" })
			{
				Transform old = _iconAnchor.FindChild(name);
				if (old != null)
				{
					old.parent = null;
					Destroy(old.gameObject);
				}
			}
		}
		PlaceIcon(icon, "icon", -1.0f);
		PlaceIcon(maskIcon, "mask", -1.1f);
	}

	private void PlaceIcon(GameObject obj, string name, float z)
	{
		if (obj == null)
		{
			return;
		}
		if (_iconAnchor == null)
		{
			Destroy(obj);
			return;
		}
		obj.name = name;
		obj.transform.parent = _iconAnchor;
		obj.transform.localPosition = new Vector3(0.0f, 0.0f, z);
	}

	private static void SetText(SpriteText text, string value)
	{
		if (text != null)
		{
			text.Text = value;
		}
	}

	public void OkButtonTapped()
	{
		SoundManager.Instance.PlaySoundEffect("ui_button_normal01");
		if (TutorialManager.Instance.IsTutorialUI)
		{
			TutorialManager.Instance.ExitTutorialUI("show_upgrade_success_80");
			TutorialManager.Instance.EnterTutorialUI("click_store_90");
		}
		HomeUIController.Instance.DoGoToInventory();
	}
}
