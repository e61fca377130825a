/*
 * The warrior's dance: its dance clips, then _endAniCount closing clips, fill the special-run row
 * of the animation table. NextAni picks the next dance clip in turn, GetEndAni gives the closing
 * clips one by one and then -1. The dance is enabled (in use) while it plays.
 */
using UnityEngine;

public class Gangnum : MonoBehaviour
{
    public string[] _aniClipName;
    public int _endAniCount = 1;
    // Times each dance clip's length is played.
    public int _aniLoopCount = 2;

    private int[] _aniCode;
    private int _danceIdx = -1;
    private int _endIdx;
    private bool _isEnabled;
    private bool _isMine = true;

    public bool IsMine
    {
        get { return _isMine; }
        set { _isMine = value; }
    }

    private int DanceCount
    {
        get { return Mathf.Max(1, (_aniCode != null ? _aniCode.Length : 0) - _endAniCount); }
    }

    public int NextAni
    {
        get
        {
            _danceIdx = (_danceIdx + 1) % DanceCount;
            _endIdx = 0;
            return _danceIdx;
        }
    }

    public int GetEndAni()
    {
        if (_aniCode != null && _endIdx < _endAniCount && DanceCount + _endIdx < _aniCode.Length)
        {
            return DanceCount + _endIdx++;
        }
        return -1;
    }

    public bool IsEnabled()
    {
        return _isEnabled;
    }

    public void SetEnabled(bool isEnabled)
    {
        _isEnabled = isEnabled;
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
        stateCode[(int)EW_STATE_LIST.STATE_RUN_SPECIAL].code = _aniCode;
    }
}
