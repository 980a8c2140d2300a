/*
 * Draws an aim path as a row of pooled circle sprites that slide along a polyline. Assigning
 * points rebuilds a cache of segments with cumulative start distances and the total length.
 * GetPoint turns a distance from the first point into a position on that path. Each LateUpdate,
 * while the line is on, AddRemoveCircles keeps circles spaced distanceBetweenCircles apart from
 * the start to the length, adding and pooling them at both ends, and MoveCircles advances each
 * one. All circles share one material instance, so setting color tints every circle at once.
 */
using System.Collections.Generic;

using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// One straight piece of the path; startDistance is the summed length of all earlier pieces.
    /// </summary>
    class LineSegment
    {
        public float startDistance;
        public float length;
        public Vector2 startPoint;
        public Vector2 endPoint;
        public Vector2 normalizedDirection;
    }

    public class NormalAimLine : MonoBehaviour
    {
        public GameObject circlePrefab;
        public Material circleMaterial;
        private Material m_circleMaterialInstance;
        /// <summary>
        /// Copied from circleMaterial on first use so that tinting never changes the shared asset.
        /// </summary>
        private Material circleMaterialInstance
        {
            get
            {
                if (m_circleMaterialInstance == null)
                {
                    m_circleMaterialInstance = new Material(circleMaterial);
                }
                return m_circleMaterialInstance;
            }
        }

        public Color color
        {
            get { return circleMaterialInstance.color; }
            set { circleMaterialInstance.color = value; }
        }

        [SerializeField]
        private float m_length;
        [SerializeField]
        private Vector3[] m_points;
        [SerializeField]
        private List<LineSegment> m_lineSegments;
        [SerializeField]
        private List<AimLineCircle> m_aimLineCircles;
        [SerializeField]
        private float m_minScale = 0.85f;
        [SerializeField]
        private float m_maxScale = 1.15f;

        private bool m_isOn = true;
        public bool isOn
        {
            get { return m_isOn; }
            set
            {
                var temp = m_isOn;
                m_isOn = value;

                if (temp != m_isOn)
                {
                    // Switching off drops the path and pools every circle at once. Switching back
                    // on restores nothing until new points are assigned.
                    if (!m_isOn)
                    {
                        this.points = null;
                        AddRemoveCircles();
                    }
                }
            }
        }

        public float length { get { return m_length; } private set { m_length = value; } }


        /// <summary>
        /// Used as the divisor when counting how many circles fit.
        /// </summary>
        public float distanceBetweenCircles = 0.5f;

        public float circleSpeed = 1f;

        public Vector3[] points
        {
            get { return m_points; }
            set
            {
                // Fewer than two points can't form a segment and count as no path; the cache is
                // only rebuilt if a path existed before.
                if (value == null || value.Length < 2)
                {
                    if (m_points != null)
                    {
                        m_points = null;
                        UpdateCaches();
                    }
                    return;
                }

                // Arrays of the same length are compared element by element, and the cache is kept
                // when all elements match.
                if (m_points != null && m_points.Length == value.Length)
                {
                    bool changed = false;
                    for (int i = 0; i < value.Length && !changed; i++)
                    {
                        changed = !m_points[i].Equals(value[i]);
                    }
                    if (changed)
                    {
                        m_points = value;
                        UpdateCaches();
                    }
                }
                else
                {
                    m_points = value;
                    UpdateCaches();
                }
            }
        }

        private List<LineSegment> lineSegments {
            get
            {
                if (m_lineSegments == null)
                {
                    m_lineSegments = new List<LineSegment>();
                }
                return m_lineSegments;
            }
        }

        private List<AimLineCircle> aimLineCircles
        {
            get
            {
                if (m_aimLineCircles == null)
                {
                    m_aimLineCircles = new List<AimLineCircle>();
                }
                return m_aimLineCircles;
            }
        }

        private AimLineCircle firstCircle { get { return aimLineCircles.Count > 0 ?  aimLineCircles[0] : null; } }
        private AimLineCircle lastCircle { get { return aimLineCircles.Count > 0 ?  aimLineCircles[aimLineCircles.Count - 1] : null; } }


        /// <summary>
        /// Example: points (0,0), (3,0), (3,4) give a segment of length 3 starting at 0 and one of
        /// length 4 starting at 3, so length is 7. Points are read as Vector2, so z is ignored.
        /// </summary>
        void UpdateCaches()
        {
            if (this.points != null)
            {
                lineSegments.Clear();

                float dist = 0f;
                for (int i = 0; i < this.points.Length - 1; i++)
                {
                    LineSegment lineSegment = new LineSegment();
                    lineSegment.startPoint = this.points[i];
                    lineSegment.endPoint = this.points[i+1];
                    lineSegment.normalizedDirection = (lineSegment.endPoint - lineSegment.startPoint).normalized;

                    lineSegment.length = Vector2.Distance(lineSegment.startPoint, lineSegment.endPoint);
                    lineSegment.startDistance = dist;

                    lineSegments.Add(lineSegment);
                    dist += lineSegment.length;
                }
            }
            else
            {
                lineSegments.Clear();
            }

            float newLength = 0f;
            for (int i = 0; i < lineSegments.Count; i++)
            {
                newLength += lineSegments[i].length;
            }
            this.length = newLength;
        }

        /// <summary>
        /// Maps a distance along the path to a point. For example, 5 on the path above falls in the
        /// second segment: (3,0) + (0,1) * 2 = (3,2). The errors are only logged and execution
        /// carries on.
        /// </summary>
        Vector2 GetPoint(float distanceFromOrigin)
        {
            if (points == null || points.Length == 1)
            {
                Debug.LogError("points empty");
            }
            if (distanceFromOrigin < 0f)
            {
                Debug.LogError("(distanceFromOrigin < 0f)");
            }
            if (distanceFromOrigin >= 0f)
            {
                int segmentIndex = -1;
                // Past the end, the last segment is extended beyond its end point rather than
                // clamped, so a circle that has just run over keeps moving until it is pooled.
                if (distanceFromOrigin > length)
                {
                    segmentIndex = lineSegments.Count - 1;
                }
                else
                {
                    for (int i = 0; i < lineSegments.Count; i++)
                    {
                        // Both ends are inclusive, so a distance on a joint, such as 3, picks the
                        // earlier segment.
                        if (lineSegments[i].startDistance <= distanceFromOrigin && lineSegments[i].startDistance + lineSegments[i].length >= distanceFromOrigin)
                        {
                            segmentIndex = i;
                            break;
                        }
                    }
                }
                return lineSegments[segmentIndex].startPoint + lineSegments[segmentIndex].normalizedDirection * (distanceFromOrigin - lineSegments[segmentIndex].startDistance);
            }
            else
            {
                // A negative distance extends backward from the first point against the first
                // segment's direction.
                return lineSegments[0].startPoint - (lineSegments[0].normalizedDirection * Mathf.Abs(distanceFromOrigin - lineSegments[0].startDistance));
            }
        }

        void LateUpdate()
        {
            if (isOn == false) return;
            AddRemoveCircles();
            MoveCircles();
        }

        void MoveCircles()
        {
            foreach (var circle in aimLineCircles)
            {
                // Each circle advances circleSpeed world units per second; AimLine sets this speed
                // every frame.
                circle.distanceFromOrigin += circleSpeed * Time.deltaTime;

                Vector2 point = GetPoint(circle.distanceFromOrigin);
                circle.transform.position = point;
            }
        }

        void AddRemoveCircles()
        {
            if (points == null || points.Length == 0)
            {
                foreach (var circle in aimLineCircles)
                {
                    PoolManager.PoolObject(circle);
                }
                aimLineCircles.Clear();
                return;
            }
            // Add
            if (aimLineCircles.Count == 0)
            {
                // Fills the whole path from 0 to length inclusive. For example, length 7 and
                // spacing 0.5 give (int)14 + 1 = 15 circles at 0, 0.5, ... 7.
                int numOfCircles = ((int)(length / distanceBetweenCircles)) + 1;
                for (int i = 0; i < numOfCircles; i++)
                {
                    var newCircle = GetCircle();
                    newCircle.distanceFromOrigin = distanceBetweenCircles * i;
                    aimLineCircles.Add(newCircle);

                    var point = GetPoint(newCircle.distanceFromOrigin);
                    newCircle.transform.position = (Vector3)point;
                }
                return;
            }
            else
            {
                if (aimLineCircles.Count == 0) return;

                // Fills the tail when the path has grown. For example, a last circle at 6.2 with
                // length 7 gives (int)1.6 + 1 = 2, and the loop starting at 1 adds one circle at
                // 6.7.
                if (lastCircle.distanceFromOrigin + distanceBetweenCircles <= length)
                {
                    float base_offset = lastCircle.distanceFromOrigin;
                    int numOfCircles = ((int)((length - lastCircle.distanceFromOrigin) / distanceBetweenCircles)) + 1;
                    for (int i = 1; i < numOfCircles; i++)
                    {
                        var newCircle = GetCircle();
                        newCircle.distanceFromOrigin = base_offset + distanceBetweenCircles * i;
                        aimLineCircles.Add(newCircle);

                        var point = GetPoint(newCircle.distanceFromOrigin);
                        newCircle.transform.position = (Vector3)point;
                    }
                }
            }

            // Remove
            for (int i = aimLineCircles.Count - 1; i >= 0; i--)
            {
                var circle = aimLineCircles[i];
                // The list stays sorted by distance, so scanning from the end and stopping at the
                // first circle within length pools exactly the circles past the end.
                if (circle.distanceFromOrigin > length)
                {
                    aimLineCircles.RemoveAt(i);
                    PoolManager.PoolObject(circle);
                }
                else
                {
                    break;
                }
            }

            // Refills the front as circles drift forward. For example, a first circle at 0.6 with
            // spacing 0.5 gets a new one at 0.1, and then the loop stops because 0.1 - 0.5 < 0.
            // Inserting at index 0 keeps the list sorted.
            while (firstCircle != null && firstCircle.distanceFromOrigin - distanceBetweenCircles >= 0f)
            {
                var newCircle = GetCircle();
                newCircle.distanceFromOrigin = firstCircle.distanceFromOrigin - distanceBetweenCircles;
                aimLineCircles.Insert(0, newCircle);

                var point = GetPoint(newCircle.distanceFromOrigin);
                newCircle.transform.position = (Vector3)point;
            }
        }

        AimLineCircle GetCircle()
        {
            // Every circle gets the shared material instance, a random scale between m_minScale
            // and m_maxScale and a random rotation about z, so the dots vary in look.
            var circle = PoolManager.GetInstance(circlePrefab).GetComponent<AimLineCircle>();
            circle.spriteRenderer.material = circleMaterialInstance;
            circle.transform.localScale = Vector3.one * Random.Range(m_minScale, m_maxScale);
            circle.transform.localRotation = Quaternion.Euler(0f, 0f, (Random.Range(0f, 360f)));
            return circle;
        }
    }
}
