/*
 * The skill upgrade screen. Its back button (and the device back key) leaves it for the home
 * screen.
 */
using UnityEngine;

public class SkillUpgradeController : MonoBehaviour
{
	private static SkillUpgradeController _instance = null;

	public static SkillUpgradeController Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(SkillUpgradeController)) as SkillUpgradeController;
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void BackButtonTapped()
	{
		HomeUIController.Instance.isShowingSkills = false;
		GameManager.Instance.Save();
		HomeUIController.Instance.GoToHome();
	}
}
