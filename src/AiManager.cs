/*
 * Caps how many AI modules attack at once with a shared ticket count held by one scene-wide
 * instance. Modules call ApplyAttackTicket to ask without taking a ticket, AddAttackTicket when an
 * attack starts and RemoveAttackTicket when it ends. Modules with _ignoreTicket always pass and
 * never change the count.
 */
using System.Collections.Generic;
using UnityEngine;

public class AiManager : MonoBehaviour
{
    public int CurrentTicketsCount
    {
        set
        {
            _currentTicketsCount = value;
        }
    }
    private static AiManager _instance = null;

    public static AiManager Instance
    {
        get
        {
            if (_instance == null || !_instance)
            {
                // Found lazily by scene search, and null when no AiManager is in the scene.
                _instance = FindObjectOfType(typeof(AiManager)) as AiManager;
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public int _maxTicketsCanHave;
    private int _currentTicketsCount;
    // The modules holding a ticket, once for each ticket taken.
    private List<AI> _ticketHolders = new List<AI>();

    void Start ()
    {
        _currentTicketsCount = 0;
	}
	
	void Update ()
    {
	
	}

    public bool ApplyAttackTicket(AI aiModule)
    {
        if (aiModule._ignoreTicket)
            return true;
        // With _maxTicketsCanHave 2 and two tickets taken, 2 < 2 fails and the caller is refused.
        if (_currentTicketsCount < _maxTicketsCanHave)
            return true;
        return false;
    }

    public bool AddAttackTicket(AI aiModule)
    {
        if (aiModule._ignoreTicket)
            return true;
        if (_currentTicketsCount < _maxTicketsCanHave)
        {
            _currentTicketsCount ++;
            _ticketHolders.Add(aiModule);
            return true;
        }
        return false;
    }

    public bool RemoveAttackTicket(AI aiModule)
    {
        if (aiModule._ignoreTicket)
            return true;
        // Only a module holding a ticket gives one back, so one that AddAttackTicket refused leaves
        // the count alone. The count never drops below zero, so an unmatched remove returns false.
        if (_ticketHolders.Remove(aiModule) && _currentTicketsCount > 0)
        {
            _currentTicketsCount--;
            return true;
        }
        return false;
    }
}
