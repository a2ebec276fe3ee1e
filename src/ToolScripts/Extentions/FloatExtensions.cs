/*
 * Float comparisons that treat differences under Mathf.Epsilon as zero.
 */
using UnityEngine;

namespace ToolScripts.Extentions
{
    public static class FloatExtensions
    {
        public static bool EqualTo(this float a, float b)
        {
            return Mathf.Abs(a - b) < Mathf.Epsilon;
        }
        
        public static bool GreaterThan(this float a, float b)
        {
            return a - b > Mathf.Epsilon;
        }
        
        public static bool LessThan(this float a, float b)
        {
            // Also true when a equals b, since a − b is then 0.
            return a - b < Mathf.Epsilon;
        }
    }
}
