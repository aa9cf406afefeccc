/// <summary>
/// Three animation-state timing choices; only effect timing has an update point, and only the
/// delayed variant has a frame delay.
/// </summary>
public enum AnimationActionTime {
    OnStateEnter,
    OnStateExit
}

public enum AnimationEffectTime {
    OnStateEnter,
    OnStateUpdate,
    OnStateExit,
}

public enum AnimationActionTimeDelayed {
    OnStateEnter,
    OnStateEnterAfterNFrames,
    OnStateExit
}
