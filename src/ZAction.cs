/// <summary>
/// Something the board does over time: it steps each frame through its Duration, then completes.
/// </summary>
public class ZAction
{
    protected float Duration;
    protected float Elapsed;

    public bool IsComplete { get; private set; }

    public void Update(float dt)
    {
        Elapsed += dt;
        if (Elapsed >= Duration)
        {
            SetComplete();
        }
        else
        {
            Step(Elapsed / Duration);
        }
    }

    /// <summary>
    /// Ends the action now, leaving things as it would at its end.
    /// </summary>
    public void SetComplete()
    {
        if (!IsComplete)
        {
            IsComplete = true;
            OnComplete();
        }
    }

    /// <summary>
    /// Drops the action unfinished, when its worker resets.
    /// </summary>
    public virtual void Cancel()
    {
        IsComplete = true;
    }

    protected virtual void Step(float t)
    {
    }

    protected virtual void OnComplete()
    {
    }
}
