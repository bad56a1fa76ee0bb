// Stand-in for the NGUI widget kit's EventDelegate: a callback, or a method named on a behaviour, kept in a widget's event list.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Serializable, so Instantiate copies it with its clone and re-points target to the copy.</summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    public MonoBehaviour target;
    public string methodName;
    /// <summary>Arguments handed to the named method (e.g. a Transform for EndConventionTweenScale).</summary>
    public object[] parameters;
    /// <summary>Removed from its list after it has run once.</summary>
    public bool oneShot;

    readonly Callback mCallback;

    public EventDelegate(Callback call) { mCallback = call; }

    /// <summary>The handler named on the widget, as the scene wires it: target.methodName(parameters).</summary>
    public EventDelegate(MonoBehaviour target, string methodName, params object[] parameters)
    {
        this.target = target;
        this.methodName = methodName;
        this.parameters = parameters;
    }

    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (target == null || string.IsNullOrEmpty(methodName)) return false;
        int count = parameters == null ? 0 : parameters.Length;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != methodName || m.GetParameters().Length != count) continue;
                try
                {
                    m.Invoke(target, count == 0 ? null : parameters);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
                return true;
            }
        }
        Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + " taking " + count + " argument(s)");
        return false;
    }

    /// <summary>Runs every delegate of the list in order; one-shot delegates are removed after they ran.
    /// A delegate may change the list while it runs (the loop then goes on with what is there).</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            del.Execute();
            if (i >= list.Count) break;
            if (list[i] != del) continue;
            if (del.oneShot)
            {
                list.RemoveAt(i);
                continue;
            }
            i++;
        }
    }

    /// <summary>Replaces the list's contents with this one callback.</summary>
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate del)
    {
        if (list != null && del != null && !list.Contains(del)) list.Add(del);
    }
}
