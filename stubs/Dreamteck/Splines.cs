// Small working replacement for the Dreamteck.Splines package (Catmull-Rom and linear splines, arc-length travel), written for this project.
using System;
using UnityEngine;

namespace Dreamteck.Splines
{
    public struct SplinePoint
    {
        public Vector3 position;

        public SplinePoint(Vector3 position)
        {
            this.position = position;
        }
    }

    public class Spline
    {
        public enum Type { CatmullRom, Linear }

        public enum Direction { Forward = 1 }
    }

    public struct SplineResult
    {
        public Vector3 position;
        public Vector3 direction;
    }

    public class SplineComputer : MonoBehaviour
    {
        private const int SamplesPerSegment = 20;

        public Spline.Type type = Spline.Type.CatmullRom;

        [SerializeField] private SplinePoint[] points = new SplinePoint[0];

        // Arc-length table: _samples[k] is the position at percent k / (count - 1), _lengths[k] the length up to it.
        [NonSerialized] private Vector3[] _samples;
        [NonSerialized] private double[] _lengths;
        [NonSerialized] private Spline.Type _cachedType;

        public SplinePoint[] GetPoints()
        {
            return points == null ? new SplinePoint[0] : (SplinePoint[])points.Clone();
        }

        public void SetPoints(SplinePoint[] points)
        {
            this.points = points == null ? new SplinePoint[0] : (SplinePoint[])points.Clone();
            _samples = null;
        }

        public Vector3 GetPointPosition(int index)
        {
            return points[index].position;
        }

        public Vector3 EvaluatePosition(double percent)
        {
            return Evaluate(percent).position;
        }

        public SplineResult Evaluate(double percent)
        {
            percent = Clamp01(percent);
            var result = new SplineResult { direction = Vector3.forward };
            int n = points == null ? 0 : points.Length;
            if (n < 2)
            {
                result.position = n == 0 ? Vector3.zero : points[0].position;
                return result;
            }
            double x = percent * (n - 1);
            int seg = Math.Min((int)Math.Floor(x), n - 2);
            float t = (float)(x - seg);
            Vector3 p1 = points[seg].position;
            Vector3 p2 = points[seg + 1].position;
            Vector3 tangent;
            if (type == Spline.Type.Linear)
            {
                result.position = Vector3.Lerp(p1, p2, t);
                tangent = p2 - p1;
            }
            else
            {
                Vector3 p0 = seg > 0 ? points[seg - 1].position : p1 * 2f - p2;
                Vector3 p3 = seg + 2 < n ? points[seg + 2].position : p2 * 2f - p1;
                Vector3 b = p2 - p0;
                Vector3 c = p0 * 2f - p1 * 5f + p2 * 4f - p3;
                Vector3 d = p1 * 3f - p0 - p2 * 3f + p3;
                result.position = t >= 1f ? p2 : (p1 * 2f + b * t + c * (t * t) + d * (t * t * t)) * 0.5f;
                tangent = b + c * (2f * t) + d * (3f * t * t);
            }
            if (Vector3.Dot(tangent, tangent) < 1e-12f)
            {
                tangent = p2 - p1;
            }
            if (Vector3.Dot(tangent, tangent) > 1e-12f)
            {
                result.direction = tangent.normalized;
            }
            return result;
        }

        public float CalculateLength(double from = 0.0, double to = 1.0)
        {
            if (to < from)
            {
                return 0f;
            }
            return (float)(LengthAt(to) - LengthAt(from));
        }

        public double Project(Vector3 point)
        {
            if (points == null || points.Length < 2)
            {
                return 0.0;
            }
            int steps = (points.Length - 1) * SamplesPerSegment;
            double step = 1.0 / steps;
            double best = 0.0, bestDist = double.MaxValue, lo = 0.0;
            // Coarse pass over the whole range, then repeated finer passes around the best sample.
            for (int pass = 0; pass < 13; pass++)
            {
                if (pass > 0)
                {
                    lo = Math.Max(0.0, best - step);
                    step = (Math.Min(1.0, best + step) - lo) / 8;
                    steps = 8;
                }
                for (int i = 0; i <= steps; i++)
                {
                    double p = Math.Min(1.0, lo + step * i);
                    double dist = SqrDistance(EvaluatePosition(p), point);
                    if (dist < bestDist)
                    {
                        bestDist = dist;
                        best = p;
                    }
                }
            }
            return best;
        }

        public double Travel(double start, float distance, Spline.Direction direction = Spline.Direction.Forward)
        {
            start = Clamp01(start);
            if (!EnsureTable())
            {
                return start;
            }
            double target = LengthAt(start) + distance * (int)direction;
            double total = _lengths[_lengths.Length - 1];
            if (target <= 0)
            {
                return 0.0;
            }
            if (target >= total)
            {
                return 1.0;
            }
            int lo = 0, hi = _lengths.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (_lengths[mid] <= target) lo = mid; else hi = mid;
            }
            double remaining = target - _lengths[lo];
            double a = SamplePercent(lo), b = SamplePercent(lo + 1);
            for (int i = 0; i < 50; i++)
            {
                double mid = (a + b) * 0.5;
                if (Distance(_samples[lo], EvaluatePosition(mid)) < remaining) a = mid; else b = mid;
            }
            return (a + b) * 0.5;
        }

        // Length from the start to percent: table value at the sample below plus the straight piece to the point.
        private double LengthAt(double percent)
        {
            if (!EnsureTable())
            {
                return 0.0;
            }
            percent = Clamp01(percent);
            int k = Math.Min((int)Math.Floor(percent * (_samples.Length - 1)), _samples.Length - 2);
            return _lengths[k] + Distance(_samples[k], EvaluatePosition(percent));
        }

        private bool EnsureTable()
        {
            if (points == null || points.Length < 2)
            {
                return false;
            }
            if (_samples != null && _cachedType == type)
            {
                return true;
            }
            int count = (points.Length - 1) * SamplesPerSegment + 1;
            _samples = new Vector3[count];
            _lengths = new double[count];
            _cachedType = type;
            for (int k = 0; k < count; k++)
            {
                _samples[k] = EvaluatePosition(SamplePercent(k));
                _lengths[k] = k == 0 ? 0.0 : _lengths[k - 1] + Distance(_samples[k - 1], _samples[k]);
            }
            return true;
        }

        private double SamplePercent(int k) => (double)k / (_samples.Length - 1);

        private static double Clamp01(double value) => value < 0.0 ? 0.0 : (value > 1.0 ? 1.0 : value);

        private static double SqrDistance(Vector3 a, Vector3 b)
        {
            double x = a.x - b.x, y = a.y - b.y, z = a.z - b.z;
            return x * x + y * y + z * z;
        }

        private static double Distance(Vector3 a, Vector3 b) => Math.Sqrt(SqrDistance(a, b));
    }
}
