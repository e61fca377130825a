/*
 * A player's revive: the clips it plays one after another (the revive row of the animation
 * table), the blast it lets off around the player (radius, hit type, damage share) and the
 * seconds of protection after it. NextAni moves to the next clip and gives -1 after the last,
 * starting over for the next revive.
 */
using UnityEngine;

public class ReviveBase : MonoBehaviour
{
    public string[] _aniClipName;
    public float _damageRaduis = 5.0f;
    public EW_HIT_TYPE _hitType = EW_HIT_TYPE.FORCE_KNOCK;
    public float _reviveDamagePercent = 1.0f;
    public float _reviveTime = 3.0f;

    private int[] _aniCode;
    private int _currentPoint;

    public int CurrnetAniPoint
    {
        get { return _currentPoint; }
    }

    public int NextAni
    {
        get
        {
            ++_currentPoint;
            if (_aniCode == null || _currentPoint >= _aniCode.Length)
            {
                _currentPoint = 0;
                return -1;
            }
            return _currentPoint;
        }
    }

    public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
    {
        if (_aniClipName == null || aniViewer == null)
        {
            return;
        }
        if (_aniCode == null || _aniCode.Length == 0)
        {
            _aniCode = new int[_aniClipName.Length];
            for (int i = 0; i < _aniCode.Length; i++)
            {
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
                aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
            }
        }
        _currentPoint = 0;
        stateCode[(int)EW_STATE_LIST.STATE_REVIVE].code = _aniCode;
    }
}
