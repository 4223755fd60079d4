using UnityEngine;

/// <summary>
/// UNSCALED uses unscaledDeltaTime, so it keeps advancing while Time.timeScale is 0.
/// </summary>
public enum TimeProcessMode
{
    IDLE,       // Update, ScaleableTimer.Time * UnityEngine.Time.deltaTime
    FIXED,      // FixedUpdate, ScaleableTimer.Time * UnityEngine.Time.fixedDeltaTime
    UNSCALED    // Update, ScaleableTimer.Time * UnityEngine.Time.unscaledDeltaTime
}

public delegate float EasingFunction(float k);
