/*
 * Returns one configured loading tip at random; the int overload of Random.Range excludes its
 * upper bound.
 */
using UnityEngine;

public class TipManager : MonoBehaviour
{
	public string[]			_loadingTips;
	
	public string GenerateLoadingTip()
	{
		int index = Random.Range(0, _loadingTips.Length);
		return _loadingTips[index];
	}
}
