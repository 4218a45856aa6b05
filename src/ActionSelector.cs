/*
 * Plays one of a list of named actions on this GameObject, picked by index. Select or
 * SelectDefault starts a coroutine that puts the way's name in an ActionSelectOp and hands the op
 * to onStartSelect. The coroutine may then wait on the op, and finally plays whichever way matches
 * the name left in the op. Because of that last lookup, a listener can redirect the choice or
 * cancel it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Action/Selector")]
public class ActionSelector : MonoBehaviour
{

    /// <summary>
    /// Runs before anything plays. Afterwards the op's selectName, keepWaiting and isCanceled
    /// decide what happens next.
    /// </summary>
    public Action<ActionSelectOp> onStartSelect;
    public int defaultActionIndex;

    [SerializeField]
    ActionWayList _wayList;

    public void SelectDefault()
    {
        StartCoroutine(_StartSelect(defaultActionIndex));
    }

    public void Select(int index)
    {
        StartCoroutine(_StartSelect(index));
    }

    public ActionWayList wayList
    {
        get
        {
            return _wayList;
        }
    }

    IEnumerator _StartSelect(int index)
    {
        ActionSelectOp op = new ActionSelectOp();
        op.selectName = _wayList.GetWay(index).name;
        if (onStartSelect != null)
        {
            onStartSelect(op);
        }
        // The op is yielded only if keepWaiting is still set after the listener returns.
        if (op.keepWaiting)
        {
            yield return op;
        }

        if (op.isCanceled)
        {
            yield break;
        }

        // The way is looked up by name, not by index, so a changed selectName plays a different
        // way. With duplicate names the first match wins.
        var way = _wayList.FindWayByName(op.selectName);
        way.Play(this.gameObject);
    }
}

public class ActionSelectOp : UIActionOp
{
    public string selectName;
}

[System.Serializable]
public class ActionWay
{
    public string name;
    public BaseAction action;
    public UnityEngine.Events.UnityEvent onStartPlay;
    /// <summary>
    /// The action asset plays on target before the onStartPlay listeners run. Either one may be
    /// unset.
    /// </summary>
    public void Play(GameObject target)
    {
        if (action != null)
        {
            action.Play(target);
        }
        if (onStartPlay != null)
        {
            onStartPlay.Invoke();
        }
    }
}

[System.Serializable]
public class ActionWayList
{
    [SerializeField]
    List<ActionWay> _actionWays;

    public void AddNewActionWay()
    {
        _actionWays.Add(new ActionWay());
    }

    public int Count
    {
        get
        {
            return _actionWays.Count;
        }
    }

    public ActionWay GetWay(int index)
    {
        return _actionWays[index];
    }

    public void RemoveAt(int index)
    {
        _actionWays.RemoveAt(index);
    }
    /// <summary>
    /// Returns the first way whose name is equal, or null when none matches.
    /// </summary>
    public ActionWay FindWayByName(string name)
    {
        for (int i = 0; i < _actionWays.Count; i++)
        {
            if (_actionWays[i].name == name)
            {
                return _actionWays[i];
            }
        }
        return null;
    }
}
