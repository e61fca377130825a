/*
 * Resolves each configured state's clip names into animation codes in the caller's state-code
 * table, and gives each clip a wrap mode chosen by its state.
 */
using UnityEngine;

[System.Serializable]
public class StateCodeInfo
{
    public EW_STATE_LIST _state;
    public string[] _aniName;
}

public class StateBase : MonoBehaviour
{
    public StateCodeInfo[] _stateCodeInfo;

    public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
    {
        // Only states listed in _stateCodeInfo are touched; each listed row gets a fresh array,
        // and the other rows keep what they had.
        for (int j = 0; j < _stateCodeInfo.Length; ++j)
        {
            int idx = (int)_stateCodeInfo[j]._state;
            stateCode[idx].code = null;
            stateCode[idx].code = new int[_stateCodeInfo[j]._aniName.Length];

            for (int i = 0; i < stateCode[idx].code.Length; ++i)
            {
                // Codes come from the viewer by clip name in the order given, so aniViewer must be
                // set.
                stateCode[idx].code[i] = aniViewer.GetAniCode(_stateCodeInfo[j]._aniName[i]);

                // Idle, run, special idle and tired clips loop, and the other listed states play
                // once. Die clips are also marked not initiative. Cutscene and unlisted states
                // keep the viewer's existing wrap mode.
                switch (_stateCodeInfo[j]._state)
                {
                    case EW_STATE_LIST.STATE_IDLE:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Loop);
                        break;

                    case EW_STATE_LIST.STATE_DIE:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Once);
                        aniViewer.SetAniInitiative(stateCode[idx].code[i], false);
                        break;

                    case EW_STATE_LIST.STATE_RUN:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Loop);
                        break;

                    case EW_STATE_LIST.STATE_STAND:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Once);
                        break;
						
                    case EW_STATE_LIST.STATE_BORN:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Once);
                        break;
						
                    case EW_STATE_LIST.STATE_IDLE_1:
                    case EW_STATE_LIST.STATE_IDLE_DUAL1:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Once);
                        break;

                    case EW_STATE_LIST.STATE_IDLE_SPECIAL:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Loop);
                        break;

                    case EW_STATE_LIST.STATE_RUN_SPECIAL:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Once);
                        break;

                    case EW_STATE_LIST.STATE_FLY:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Once);
                        break;

                    case EW_STATE_LIST.STATE_TIRED:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Loop);
                        break;

                    case EW_STATE_LIST.STATE_TURN:
                        aniViewer.SetAniLoop(stateCode[idx].code[i], WrapMode.Once);
                        break;

                    case EW_STATE_LIST.STATE_CUTSCENE:
                        break;
						
                    default:
                        break;
						
                }
            }
        }
    }

}
