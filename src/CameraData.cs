using System;
using UnityEngine;

/// <summary>
/// Where the camera sits relative to the player on a stage, and its field of view.
/// </summary>
[Serializable]
public struct CameraData
{
    public Vector3 positionOffset;
    public Quaternion rotationOffset;
    public float fov;
}
