/*
 * Shows a one-off currency message and, once the panel's bring-in transition completes, removes
 * the popup: it is released to GameObjectPool during combat and destroyed otherwise.
 */
using UnityEngine;

public class HcScPopupController : MonoBehaviour
{
	public SpriteText _text;
	public UIPanelBase _panel;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	public void setMessage(string message)
	{
		_text.Text = message;
		if(_panel != null)
		{
			_panel.AddTempTransitionDelegate(DestroyAfterPop);
			_panel.BringIn();
		}
	}
	
	private void DestroyAfterPop(UIPanelBase panel, EZTransition transition)
	{
		if(GameManager.Instance.CurrentState == GameManager.State.COMBAT)
		{
			GameObjectPool.Instance.Release(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
}
