using System;

/// <summary>
/// Runs a call after a delay.
/// </summary>
public class ExecuteAction : ZAction
{
    private readonly Action _action;

    public ExecuteAction(Action action, float delay)
    {
        _action = action;
        Duration = delay;
    }

    protected override void OnComplete()
    {
        _action();
    }
}
