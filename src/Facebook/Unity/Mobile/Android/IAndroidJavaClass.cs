/*
 * Wraps static calls on a Java class: one returns T, one takes variadic arguments.
 */
namespace Facebook.Unity.Mobile.Android
{
    using UnityEngine;

    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(string methodName);
        void CallStatic(string methodName, params object[] args);
    }
}
