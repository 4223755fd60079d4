using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Timeouts ticked by this component: IDLE in Update with scaled time (frozen at time scale 0),
/// FIXED in FixedUpdate, UNSCALED in Update with unscaled time. The first tick comes on the next
/// Update or FixedUpdate, never inside SetTimeout. Each tick calls onProcess with t = elapsed /
/// seconds (1 on the last tick), then onComplete runs once and the instance is dropped.
/// </summary>
public class TimerManager : MonoBehaviour
{
    private List<TimerInstance> instances = new List<TimerInstance>();

    public TimerInstance SetTimeout(Action onComplete, float seconds, TimeProcessMode mode = TimeProcessMode.IDLE)
    {
        return SetTimeout(onComplete, null, seconds, mode);
    }

    public TimerInstance SetTimeout(Action onComplete, Action<float> onProcess, float seconds, TimeProcessMode mode = TimeProcessMode.IDLE)
    {
        TimerInstance inst = new TimerInstance
        {
            manager = this,
            seconds = seconds,
            mode = mode,
            onComplete = onComplete
        };
        if (onProcess != null)
        {
            inst.OnProcess += onProcess;
        }
        instances.Add(inst);
        return inst;
    }

    /// <summary>
    /// Cancels without running onComplete. Null, finished or cleared instances are ignored.
    /// </summary>
    public void ClearInstance(TimerInstance inst)
    {
        if (inst == null || inst.isDone)
        {
            return;
        }
        inst.isDone = true;
        instances.Remove(inst);
    }

    /// <summary>
    /// Runs onComplete now and drops the instance. Null, finished or cleared instances are ignored,
    /// since callers keep stale handles.
    /// </summary>
    public void ForceCompleteInstance(TimerInstance inst)
    {
        if (inst == null || inst.isDone)
        {
            return;
        }
        Complete(inst);
    }

    private void Update()
    {
        Tick(TimeProcessMode.IDLE, Time.deltaTime);
        Tick(TimeProcessMode.UNSCALED, Time.unscaledDeltaTime);
    }

    private void FixedUpdate()
    {
        Tick(TimeProcessMode.FIXED, Time.fixedDeltaTime);
    }

    private void Tick(TimeProcessMode mode, float dt)
    {
        // A copy, since callbacks set, clear and complete timeouts of this manager while it ticks.
        foreach (TimerInstance inst in instances.ToArray())
        {
            if (inst.isDone || inst.mode != mode)
            {
                continue;
            }

            inst.elapsed += dt;
            // seconds may be 0 (a duration scaled down by SPD): that finishes on the first tick.
            float t = inst.seconds > 0f ? Mathf.Clamp01(inst.elapsed / inst.seconds) : 1f;
            Run(() => inst.Process(t));

            if (!inst.isDone && inst.elapsed >= inst.seconds)
            {
                Complete(inst);
            }
        }
    }

    private void Complete(TimerInstance inst)
    {
        inst.isDone = true;
        instances.Remove(inst);
        Run(inst.onComplete);
    }

    /// <summary>
    /// A failing callback is logged and does not stop the other timeouts.
    /// </summary>
    private void Run(Action callback)
    {
        if (callback == null)
        {
            return;
        }
        try
        {
            callback();
        }
        catch (Exception e)
        {
            Debug.Log($"TimerManager: a timeout callback failed: {e}");
        }
    }
}
