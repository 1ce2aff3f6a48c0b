using System;
using UnityEngine;

namespace Welradex.View
{
    /// <summary>
    /// Moves its transform in a straight line from startPosition to endPosition at maxSpeed units
    /// per second. Each MoveToTarget call places it by the time passed since startTime; the call
    /// that arrives sets IsTargetReached and raises TargetReached once.
    /// </summary>
    public class MoveToTargetObject : MonoBehaviour
    {
        public float maxSpeed = 30;

        public event EventHandler TargetReached;

        protected Vector3 startPosition;
        protected Vector3 endPosition;
        protected float journeyLength;
        protected float startTime;

        public Vector3 TargetPosition { get; set; }

        public bool IsTargetReached { get; set; }

        public void Init(Vector3 from, Vector3 to)
        {
            transform.position = from;
            startPosition = from;
            endPosition = to;
            TargetPosition = to;
            journeyLength = Vector3.Distance(from, to);
            startTime = Time.time;
            IsTargetReached = false;
        }

        public void MoveToTarget()
        {
            // A zero-length journey is already complete.
            var fraction = journeyLength > 0 ? (Time.time - startTime) * maxSpeed / journeyLength : 1f;
            transform.position = Vector3.Lerp(startPosition, endPosition, fraction);
            if (fraction >= 1f && !IsTargetReached)
            {
                IsTargetReached = true;
                OnTargetReached();
            }
        }

        public void OnTargetReached()
        {
            var handler = TargetReached;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
