/*
 * Extension methods that turn screen positions into canvas coordinates and rotate or project
 * vectors.
 */
using UnityEngine;

namespace ToolScripts.Extentions
{
    public static class ConversionExtentions
    {
        public static Vector2 ScreenToCanvasPosition(this Vector2 screenPosition, Canvas canvas)
        {
            if (canvas.renderMode != RenderMode.ScreenSpaceCamera)
            {
                Debug.LogError("RenderMode should be ScreenSpaceCamera. Other render modes not supported yet!");
                return Vector2.zero;
            }

            var screenSize = new Vector2(Screen.width, Screen.height);
            var screenPositionRatio = new Vector2(screenPosition.x / screenSize.x, screenPosition.y / screenSize.y);
            
            var canvasSize = canvas.GetComponent<RectTransform>().sizeDelta;
            
            // Offset from the canvas centre: on a 1920×1080 screen with an 800×450 canvas, (1440,
            // 540) gives ratios (0.75, 0.5) and returns (200, 0).
            return new Vector2(canvasSize.x * (screenPositionRatio.x-.5f), canvasSize.y * (screenPositionRatio.y-.5f));
        }

        public static Vector2 Rotate(this Vector2 v, float degrees) {
            float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);
            
            float tx = v.x;
            float ty = v.y;
            
            // Counter-clockwise rotation: (1, 0) by 90 degrees gives (0, 1).
            return new Vector2(cos * tx - sin * ty, sin * tx + cos * ty);
        }
        
        public static Vector3 Rotate(this Vector3 v, float degrees, Vector3 axis)
        {
            return Quaternion.AngleAxis(degrees, axis) *v;
        }

        public static Vector3 ProjectedVector(this Vector3 A, Vector3 B)
        {
            // Projects A onto B's direction; dividing by B's squared length means B need not be
            // normalized.
            return Vector3.Dot(B,A) * B / B.sqrMagnitude;
        }
    }
}
