/*
 * Holds one stat buff on an ActionController, with a fraction that raises ATTACK values and lowers
 * DEFENSE values, plus a particle effect. The static helpers manage the controller's
 * _selfBufferEffect list. AddBufferTo keeps at most one buff per type, and GetBufferNewValue
 * applies every matching buff to a value. StopBuffer and StopAllBuffer stop the effects and remove
 * the entries.
 */
using UnityEngine;

public class BufferEffect
{
#region public 
	private GameObject _bufferEffectPP;
	private Transform _bufferEffectPos;
	public ActionController _owner;
#endregion

#region private

	private ParticlePlayer _bufferEffectPlayer;
	private float _bufferEffectValue;
	private EW_BUFFER_TYPE _bufferType;
	private float[] _targetValueSet;
#endregion

#region  constructor
	
	public BufferEffect(float[] targetValueSet , float effectValue , EW_BUFFER_TYPE bufferType)
	{
		_targetValueSet = targetValueSet;
		_bufferEffectValue = effectValue;
		_bufferType = bufferType;
	}
#endregion	

	public bool IsInEffect
	{
		// A buff counts as active only above 0.01, so StopBuffer's reset to zero ends it.
		get { return _bufferEffectValue > 0.01f; }
	}
	public void ShowBufferEffect()
	{
		// The particle is created on the first show and kept after it finishes, so later shows
		// restart the same instance.
		if(_bufferEffectPlayer == null)
		{	
			GameObject particle = GameObject.Instantiate(_bufferEffectPP,_bufferEffectPos.position,Quaternion.identity) as GameObject;
			
			_bufferEffectPlayer = particle.GetComponent<ParticlePlayer>();
			_bufferEffectPlayer.Init(-1, null, -1, null, _bufferEffectPos);
			_bufferEffectPlayer._dontDestroyWhenDone = true;
			_bufferEffectPlayer.Play();
		}
		else
		{
			_bufferEffectPlayer.RePlay();
		}
	}
	
	public static void StopBuffer(ActionController ac , EW_BUFFER_TYPE bufferType)
	{
		BufferEffect bc = null;
		foreach (BufferEffect bcs in ac._selfBufferEffect)
		{
			// AddBufferTo allows one buff per type, so at most one entry matches here.
			if(bcs.BufferType == bufferType)
			{	
				bc = bcs;
				bc.StopBuffer();
			}
		}
		// Removal happens after the loop because changing a List during foreach throws.
		if(bc != null)
			ac._selfBufferEffect.Remove(bc);
	}

	public static void StopAllBuffer(ActionController ac)
	{
		foreach(BufferEffect bcs in ac._selfBufferEffect)
		{
			bcs.StopBuffer();
		}
		ac._selfBufferEffect.Clear();
	}

	public void StopBuffer()
	{

		// The particle is destroyed whenever it exists, and the value is zeroed
		// either way.
		if(_bufferEffectPlayer != null)
		{
			MonoBehaviour.Destroy(_bufferEffectPlayer.gameObject);
			_bufferEffectPlayer = null;
		}
		_bufferEffectValue = 0;
	}

	public EW_BUFFER_TYPE BufferType { get { return _bufferType; } }

	public float GetNewValue(float sourceValue)
	{
		switch(this._bufferType)
		{
			case EW_BUFFER_TYPE.ATTACK:
			// Example: a value of 0.2 turns an attack of 100 into 120 and a defense of 100 into
			// 80.
			return sourceValue * (1 + _bufferEffectValue);
			case EW_BUFFER_TYPE.DEFENSE:
			return sourceValue * (1 - _bufferEffectValue);
			default :
			return sourceValue;
		}

	}

	public static void AddBufferTo(ActionController ac , float effectValue,EW_BUFFER_TYPE bufferType)
	{
		foreach (BufferEffect bc in ac._selfBufferEffect)
		{
			if (bc.BufferType == bufferType)
			{
				// A buff whose type is already present is ignored, neither stacked nor refreshed.
				return;
			}
		}
		BufferEffect newBuffer = new BufferEffect(ac.Hit_Params,effectValue,bufferType);
		ac.BufferEffectSource(ref newBuffer._bufferEffectPP, ref newBuffer._bufferEffectPos,bufferType);
		// Only the first buff added to an empty list shows its particle; later buffs are added
		// without one.
		if(ac._selfBufferEffect.Count == 0)
		{
			newBuffer.ShowBufferEffect();
		}
		ac._selfBufferEffect.Add(newBuffer);
		newBuffer = null;
	}

	public static void GetBufferNewValue(ActionController ac , float sourceValue , EW_BUFFER_TYPE bufferType , ref float finalValue)
	{
		if(ac != null && ac._selfBufferEffect != null && ac._selfBufferEffect.Count > 0)
		{
			foreach(BufferEffect bc in ac._selfBufferEffect)
			{
				if(bc.BufferType == bufferType)
				{
					// finalValue is read and replaced in place, so the caller must set it before
					// the call, and matching buffs chain onto one another.
					finalValue = bc.GetNewValue(finalValue);
				}
			}
		}
	}
}
