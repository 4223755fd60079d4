using System;

/// <summary>
/// The handle of one pending timeout of a TimerManager. OnProcess gets t from 0 to 1 on every tick;
/// listeners may be added after SetTimeout has returned.
/// </summary>
public class TimerInstance
{
    public TimerManager manager;
    public event Action<float> OnProcess;

    internal float seconds;
    internal float elapsed;
    internal TimeProcessMode mode;

    internal Action onComplete;
    internal bool isDone;

    internal void Process(float t)
    {
        OnProcess?.Invoke(t);
    }
}
