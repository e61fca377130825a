/*
 * Holds the indicator arrow prefabs of the combat scene: the enemy arrow and one player
 * indicator per network slot. One scene-wide instance, found lazily.
 */
using UnityEngine;

public class ArrowManager : MonoBehaviour
{
    public GameObject _arrowUp;
    public GameObject[] _playerIndicators;

    private static ArrowManager _instance = null;

    public static ArrowManager Instance
    {
        get
        {
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(ArrowManager)) as ArrowManager;
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public GameObject ArrowUp
    {
        get { return _arrowUp; }
    }

    public GameObject[] PlayerIndicators
    {
        get { return _playerIndicators; }
    }
}
