using UnityEngine;

/// <summary>
/// One frame of movement along the current stage, passed from StageScript to the player.
/// </summary>
public struct MovementData
{
    public Vector3 MoveDistance;
    public MoveType MoveType;
    public Vector3 MoveDirection;
}
