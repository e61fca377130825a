/*
 * Loads the scenes of a state change: the main scene through Application.LoadLevel, then each
 * additive scene through Application.LoadLevelAdditive, one frame after the request so the
 * loading screen can show first. While the sequence runs IsLoadingScene is true, so the
 * OnLevelWasLoaded of the intermediate scenes is ignored by GameManager; the flag drops just
 * before the last scene loads, so its OnLevelWasLoaded runs the enter-state logic once. A full or
 * menu load shows one of TipManager's loading tips in the LoadingTip panel while it runs.
 */
using System.Collections;
using UnityEngine;

public class SceneManager : MonoBehaviour
{
	public enum LoadingIndication
	{
		FULL_LOAD,
		QUICK_LOAD,
		MENU_LOAD,
	}

	public enum LoadingMode
	{
		UNLOAD_CURRENT,
		KEEP_CURRENT,
	}

	public TipManager _tipManager;
	public LoadingTip _loadingTip;

	private bool _isLoading = false;
	private int _request = 0;
	private string _currentScene = string.Empty;

	public string CurrentScene
	{
		get { return _currentScene; }
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public bool IsLoadingScene()
	{
		return _isLoading;
	}

	public void GotoScene(LoadingIndication indication, LoadingMode mode, string sceneName, params string[] additiveScenes)
	{
		_isLoading = true;
		ShowLoadingTip(indication);
		_request++;
		StartCoroutine(LoadScenes(_request, mode, sceneName, additiveScenes));
	}

	/// <summary>
	/// A newer request made during the frame of waiting replaces this one.
	/// </summary>
	private IEnumerator LoadScenes(int request, LoadingMode mode, string sceneName, string[] additiveScenes)
	{
		// One frame for the loading screen to appear before the current scene goes away.
		yield return null;
		if (request != _request)
		{
			yield break;
		}

		int additiveCount = (additiveScenes == null) ? 0 : additiveScenes.Length;
		_currentScene = sceneName;
		if (additiveCount == 0)
		{
			_isLoading = false;
		}
		if (mode == LoadingMode.UNLOAD_CURRENT)
		{
			Application.LoadLevel(sceneName);
		}
		else
		{
			Application.LoadLevelAdditive(sceneName);
		}

		for (int i = 0; i < additiveCount; i++)
		{
			if (i == additiveCount - 1)
			{
				_isLoading = false;
			}
			Application.LoadLevelAdditive(additiveScenes[i]);
		}
		HideLoadingTip();
	}

	private void ShowLoadingTip(LoadingIndication indication)
	{
		if (_loadingTip == null)
		{
			return;
		}
		if (indication == LoadingIndication.QUICK_LOAD || _tipManager == null
			|| _tipManager._loadingTips == null || _tipManager._loadingTips.Length == 0)
		{
			_loadingTip.SetTip(LanguageTextManager.GetString("IDS_BUTTON_LOADING"), string.Empty);
		}
		else
		{
			_loadingTip.SetTip(LanguageTextManager.GetString("IDS_BUTTON_LOADING"),
				LanguageTextManager.GetString(_tipManager.GenerateLoadingTip()));
		}
		_loadingTip.gameObject.SetActiveRecursively(true);
	}

	private void HideLoadingTip()
	{
		if (_loadingTip != null)
		{
			_loadingTip.gameObject.SetActiveRecursively(false);
		}
	}
}
