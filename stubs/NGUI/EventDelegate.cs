// Stand-in for NGUI's EventDelegate (the real plug-in is not available): calls a callback or a method named on a target.
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;
    readonly MonoBehaviour target;
    readonly string methodName;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    internal void Execute()
    {
        if (callback != null)
        {
            callback();
            return;
        }
        if (target == null)
        {
            return;
        }
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (System.Type type = target.GetType(); type != null; type = type.BaseType)
        {
            // Only a method with no parameters is found here. NGUI's EventDelegate can also call
            // methods that take parameters.
            MethodInfo method = type.GetMethod(methodName, flags, null, System.Type.EmptyTypes, null);
            if (method != null)
            {
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
                return;
            }
        }
    }
}
