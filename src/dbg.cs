/*
 * Static wrappers over UnityEngine.Debug logging. The Log and LogWarning variants carry
 * Conditional("BUILD_LOGS"), so their calls are compiled away unless the calling code defines that
 * symbol. The LogError and LogException variants always forward to Unity.
 */
using System.Diagnostics;
using UnityEngine;

public static class dbg {

    /// <summary>
    /// When BUILD_LOGS is undefined, arguments of the removed call are never evaluated, so side
    /// effects inside them are lost too.
    /// </summary>
    [Conditional("BUILD_LOGS")]
    public static void Log(object msg) {
        UnityEngine.Debug.Log(msg);
    }

    [Conditional("BUILD_LOGS")]
    public static void Log(object msg, Object context) {
        UnityEngine.Debug.Log(msg, context);
    }

    [Conditional("BUILD_LOGS")]
    public static void LogFormat(string format, params object[] values) {
        UnityEngine.Debug.LogFormat(format, values);
    }

    [Conditional("BUILD_LOGS")]
    public static void LogFormat(Object context, string format, params object[] values) {
        UnityEngine.Debug.LogFormat(context, format, values);
    }

    [Conditional("BUILD_LOGS")]
    public static void LogWarning(object msg) {
        UnityEngine.Debug.LogWarning(msg);
    }

    [Conditional("BUILD_LOGS")]
    public static void LogWarning(object msg, Object context) {
        UnityEngine.Debug.LogWarning(msg, context);
    }

    [Conditional("BUILD_LOGS")]
    public static void LogWarningFormat(string format, params object[] values) {
        UnityEngine.Debug.LogWarningFormat(format, values);
    }

    [Conditional("BUILD_LOGS")]
    public static void LogWarningFormat(Object context, string format, params object[] values) {
        UnityEngine.Debug.LogWarningFormat(context, format, values);
    }

    /// <summary>
    /// Not conditional, so errors are logged in every build regardless of BUILD_LOGS.
    /// </summary>
    public static void LogError(object msg) {
        UnityEngine.Debug.LogError(msg);
    }

    public static void LogError(object msg, Object context) {
        UnityEngine.Debug.LogError(msg, context);
    }

    public static void LogErrorFormat(string format, params object[] values) {
        UnityEngine.Debug.LogErrorFormat(format, values);
    }

    public static void LogErrorFormat(Object context, string format, params object[] values) {
        UnityEngine.Debug.LogErrorFormat(context, format, values);
    }

    /// <summary>
    /// Not conditional; exceptions are logged in every build.
    /// </summary>
    public static void LogException(System.Exception e) {
        UnityEngine.Debug.LogException(e);
    }

    public static void LogException(System.Exception e, Object context) {
        UnityEngine.Debug.LogException(e, context);
    }

}
