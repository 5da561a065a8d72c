// Stand-in for the PathCreation asset (PathCreation, PathCreation.Examples): a path made from
// world points (closed or open) that the scene sets, and the follower that moves an object along
// it. Written from how this project's scripts use it; not the asset's code.
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
    public enum EndOfPathInstruction { Loop }

    /// <summary>A polyline through world points; distances are measured along it.</summary>
    public class VertexPath
    {
        readonly Vector3[] _points;
        readonly float[] _cumulative;
        public float length { get; }

        public VertexPath(IList<Vector3> points, bool closed)
        {
            var list = new List<Vector3>(points);
            if (closed && list.Count > 1) list.Add(list[0]);
            _points = list.ToArray();
            _cumulative = new float[_points.Length];
            for (int i = 1; i < _points.Length; i++)
                _cumulative[i] = _cumulative[i - 1] + Vector3.Distance(_points[i - 1], _points[i]);
            length = _points.Length > 0 ? _cumulative[_points.Length - 1] : 0f;
        }

        float Wrap(float d, EndOfPathInstruction end)
        {
            if (length <= 0) return 0;
            switch (end)
            {
                case EndOfPathInstruction.Loop: d %= length; return d < 0 ? d + length : d;
                default: return Mathf.Clamp(d, 0, length);
            }
        }
        int Segment(float d)
        {
            for (int i = 1; i < _points.Length; i++) if (d <= _cumulative[i]) return i;
            return _points.Length - 1;
        }
        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction end = EndOfPathInstruction.Loop)
        {
            if (_points.Length == 1) return _points[0];
            float d = Wrap(dst, end);
            int i = Segment(d);
            float seg = _cumulative[i] - _cumulative[i - 1];
            return Vector3.Lerp(_points[i - 1], _points[i], seg > 0 ? (d - _cumulative[i - 1]) / seg : 0f);
        }
        public Vector3 GetDirectionAtDistance(float dst, EndOfPathInstruction end = EndOfPathInstruction.Loop)
        {
            if (_points.Length < 2) return Vector3.forward;
            int i = Segment(Wrap(dst, end));
            return (_points[i] - _points[i - 1]).normalized;
        }
        /// <summary>Faces along the path with the world's up kept.</summary>
        public Quaternion GetRotationAtDistance(float dst, EndOfPathInstruction end = EndOfPathInstruction.Loop) =>
            Quaternion.LookRotation(GetDirectionAtDistance(dst, end), Vector3.up);
        public float GetClosestDistanceAlongPath(Vector3 p)
        {
            float best = 0, bestSq = float.MaxValue;
            for (int i = 1; i < _points.Length; i++)
            {
                var a = _points[i - 1]; var ab = _points[i] - a;
                float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0;
                float sq = (a + ab * t - p).sqrMagnitude;
                if (sq < bestSq) { bestSq = sq; best = _cumulative[i - 1] + ab.magnitude * t; }
            }
            return best;
        }
    }

    public class PathCreator : MonoBehaviour
    {
        public VertexPath path;
    }
}

namespace PathCreation.Examples
{
    /// <summary>Moves its object along pathCreator at speed. AssertStop holds it still for as long as it
    /// keeps being called (once each physics step); it moves on once the calls stop.</summary>
    public class PathFollower : MonoBehaviour
    {
        public PathCreator pathCreator;
        public float speed = 5;
        public float distanceTravelled;
        public bool npc;
        float _stoppedAt = -1f;

        public void AssertStop() => _stoppedAt = Time.time;
        public bool IsStopped => _stoppedAt >= 0 && Time.time - _stoppedAt <= Time.fixedDeltaTime * 2f;

        void Update()
        {
            if (pathCreator == null || pathCreator.path == null || IsStopped) return;
            distanceTravelled += speed * Time.deltaTime;
            transform.position = pathCreator.path.GetPointAtDistance(distanceTravelled, EndOfPathInstruction.Loop);
            transform.rotation = pathCreator.path.GetRotationAtDistance(distanceTravelled, EndOfPathInstruction.Loop);
        }
    }
}
