/// <summary>
/// How the player moves along a stage section; each AnimationBase subclass handles one.
/// </summary>
public enum MoveType
{
    run,
    climbUp,
    climbForward,
    unbalancedRun
}
