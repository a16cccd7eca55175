/*
 * Updates every pending action each frame with the same dt, drops the finished ones, and can
 * cancel all at once.
 */
using System.Collections.Generic;

/// <summary>
/// Runs its actions side by side, each frame, until each completes.
/// </summary>
public class ZActionWorker
{
    private readonly List<ZAction> _actions = new List<ZAction>();

    public void AddParalelAction(ZAction action)
    {
        _actions.Add(action);
    }

    public void UpdateActions(float dt)
    {
        // Works on a copy, so actions added during an update join the list but first run next
        // frame.
        foreach (ZAction action in _actions.ToArray())
        {
            if (!action.IsComplete)
            {
                action.Update(dt);
            }
        }
        _actions.RemoveAll(a => a.IsComplete);
    }

    public void ResetActions()
    {
        foreach (ZAction action in _actions)
        {
            // Cancel marks actions complete without calling OnComplete, so their end state is not
            // applied.
            action.Cancel();
        }
        _actions.Clear();
    }
}
