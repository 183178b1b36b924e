/*
 * Writes debug messages and errors to the Unity console with a "db " prefix, but only when
 * Initialize has set the environment to Test. In any other environment, both calls do nothing.
 */
using UnityEngine;

public class LogManager : ILogManager
{
    TargetEnvironment _targetEnvironment;

    public void Initialize(TargetEnvironment targetEnvironment)
    {
        _targetEnvironment = targetEnvironment;
    }

    public void LogDebug(string message)
    {
        if (_targetEnvironment != TargetEnvironment.Test)
            return;

        Debug.Log("db " + message);
    }

    public void LogDebugError(string message)
    {
        if (_targetEnvironment != TargetEnvironment.Test)
            return;

        Debug.LogError("db " + message);
    }
}
