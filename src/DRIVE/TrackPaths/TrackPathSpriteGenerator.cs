/*
 * Draws a TrackPathDefinition as a LineRenderer polyline using each node's x and z at a fixed
 * height. The full render also puts start and end pivots on the first and last node, then after
 * the frame's PostLateUpdate copies their world positions onto the optional 3D markers;
 * UpdatePinPositions repeats that copy later. The progress overload keeps only a leading share of
 * the points.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DRIVE.TrackPaths.Configs;
using UnityEngine;

namespace DRIVE.TrackPaths
{
    public class TrackPathSpriteGenerator : MonoBehaviour
    {
        [SerializeField] private List<Vector2> points = new List<Vector2>();
        [SerializeField] private LineRenderer lineRenderer;
        [SerializeField] private Transform startPointPivot;
        [SerializeField] private Transform startPoint3D;
        [SerializeField] private Transform endPointPivot;
        [SerializeField] private Transform endPoint3D;
        private TrackPathDefinition definition;

        public async UniTask Render(TrackPathDefinition pathDefinition)
        {
            definition = pathDefinition;
            points = definition.nodes.Select(node => new Vector2(node.position.x, node.position.z)).ToList();

            lineRenderer.positionCount = points.Count;

            Vector3[] linePositions = definition.nodes.Select(n => new Vector3(n.position.x, 30, n.position.z)).ToArray();
            lineRenderer.SetPositions(linePositions);

            // linePositions[0] and linePositions[^1] throw if the definition has no nodes.
            startPointPivot.localPosition = linePositions[0];
            endPointPivot.localPosition = linePositions[^1];

            // The markers are set only after this yield, so they take the pivots' world positions
            // as they stand after the current frame's late update.
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
            if (startPoint3D != null) startPoint3D.position = startPointPivot.position;
            if (endPoint3D != null) endPoint3D.position = endPointPivot.position;
        }

        public async UniTask Render(TrackPathDefinition pathDefinition, float normalizedProgress)
        {
            definition = pathDefinition;
            // Keeps the first floor(progress × node count) points, e.g. 0.5 with 9 nodes gives 4;
            // a progress above 1 asks for more points than exist and GetRange throws.
            points = definition.nodes.Select(node => new Vector2(node.position.x, node.position.z)).ToList()
                .GetRange(0, Mathf.FloorToInt(normalizedProgress * definition.nodes.Count));

            lineRenderer.positionCount = points.Count;

            // This overload draws at height 40 instead of 30 and with sorting order 1, and it
            // leaves the pivots and markers untouched.
            Vector3[] linePositions = definition.nodes.Select(n => new Vector3(n.position.x, 40, n.position.z)).ToArray();
            lineRenderer.SetPositions(linePositions);
            lineRenderer.sortingOrder = 1;
        }

        public void UpdatePinPositions()
        {
            // Does nothing until a Render call has stored a definition.
            if (definition == null) return;
            if (startPoint3D != null) startPoint3D.position = startPointPivot.position;
            if (endPoint3D != null) endPoint3D.position = endPointPivot.position;
        }
    }
}
