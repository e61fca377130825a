/*
 * A named list of skill camera moves. CameraController keeps one list per camera mode and plays
 * entries by index; GetIndex finds an entry by its camera name.
 */
using UnityEngine;

public class SkillCameraList : ScriptableObject
{
    public SkillCamera[] _skillCameraList = new SkillCamera[0];

    /// <summary>
    /// -1 when no entry has this name.
    /// </summary>
    public int GetIndex(string cameraName)
    {
        for (int i = 0; i < _skillCameraList.Length; i++)
        {
            if (_skillCameraList[i] != null && _skillCameraList[i]._cameraName == cameraName)
            {
                return i;
            }
        }
        return -1;
    }
}
