/*
 * Pushes an aim path and a tint to a NormalAimLine every frame. Callers set the path with
 * SetWorldSpacePoints or Clear, and the bubble color with SetColorMask. Update then forwards the
 * points, the circle speed and the Unity color looked up for that mask.
 */
using System.Collections.Generic;

using UnityEngine;

namespace QuameVio.BubbleShooter
{
    public class AimLine : MonoBehaviour
    {
        [SerializeField]
        private ColorUnityColorPair[] m_colorPairsArray;

        private Dictionary<int, ColorUnityColorPair> m_colorPairsDict;
        /// <summary>
        /// Built on first use from the serialized array, keyed by each pair's mask cast to int; two
        /// pairs with the same mask make Dictionary.Add throw.
        /// </summary>
        private Dictionary<int, ColorUnityColorPair> colorPairsDict
        {
            get
            {
                if (m_colorPairsDict == null)
                {
                    m_colorPairsDict = new Dictionary<int, ColorUnityColorPair>();
                    foreach (var pair in m_colorPairsArray)
                    {
                        m_colorPairsDict.Add((int)pair.m_colorMask, pair);
                    }
                }
                return m_colorPairsDict;
            }
        }

        public NormalAimLine normalAimLine;
        public float normalAimLineSpeed = 3f;

        private bool m_isNormal;

        public AimLine()
        {

        }

        protected Vector3[] points;
        protected BubbleColorMask currentBubbleColorMask;

        public virtual bool isNormal
        {
            get { return m_isNormal; }
            set { m_isNormal = value; }
        }

        public virtual void SetColorMask(BubbleColorMask targetColor)
        {
            this.currentBubbleColorMask = targetColor;
        }

        protected virtual void Awake()
        {
            points = new Vector3[0];
        }

        protected virtual void Update()
        {
            if (!Camera.main) return;

            normalAimLine.circleSpeed = normalAimLineSpeed;

            // The current mask must have a pair in the array, otherwise the indexer throws
            // KeyNotFoundException.
            var colorPair = colorPairsDict[(int)currentBubbleColorMask];
            normalAimLine.color = colorPair.m_unityColor;

            // Reassigned every frame; NormalAimLine compares the values and only rebuilds its
            // segments when they differ.
            normalAimLine.points = points;
        }

        public virtual void SetWorldSpacePoints(Vector2[] points)
        {
            List<Vector3> temp = new List<Vector3>();
            foreach (var point in points)
            {
                // The implicit Vector2 to Vector3 conversion sets z to 0.
                Vector3 newPoint = point;
                temp.Add(newPoint);
            }
            this.points = temp.ToArray();
        }

        public virtual void Clear()
        {
            // An empty array is below the line's two-point minimum, so the line drops its path and
            // pools its circles.
            this.points = new Vector3[0];
        }
    }
}
