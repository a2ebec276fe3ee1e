using System;
using UnityEngine;

/// <summary>
/// Scene singleton that turns the pointer (mouse button 0, which a touch drives) into touch events:
/// began on press, moved every frame it is held, ended on release.
/// </summary>
public class TouchManager : MonoBehaviour
{
    public static TouchManager Instance { get; private set; }

    public Action<TouchInput> onTouchBegan;
    public Action<TouchInput> onTouchMoved;
    public Action<TouchInput> onTouchEnded;

    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    void Update()
    {
        var touchInput = new TouchInput { position = Input.mousePosition };
        if (Input.GetMouseButtonDown(0))
            onTouchBegan?.Invoke(touchInput);
        if (Input.GetMouseButton(0))
            onTouchMoved?.Invoke(touchInput);
        if (Input.GetMouseButtonUp(0))
            onTouchEnded?.Invoke(touchInput);
    }
}

public struct TouchInput
{
    public Vector2 position;
}
