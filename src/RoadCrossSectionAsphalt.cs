/*
 * Hands GeNa's road tool a symmetric asphalt profile of eight points, each paired by index with a
 * normal, built once per instance from shared static arrays.
 */
using GeNa.Core;
using UnityEngine;

public class RoadCrossSectionAsphalt : RoadCrossSectionOverride
{
    public override RoadCrossSection GetRoadCrossSection()
    {
        return roadCrossSection;
    }

    /// <summary>
    /// Mirrored about x = 0, e.g. (-0.47, 0.01) and (0.47, 0.01). Both edges sit at -0.01, below
    /// the 0.026 crown.
    /// </summary>
    private static readonly Vector2[] _points =
    {
        new Vector2(-0.5f, -0.01f),
        new Vector2(-0.47f, 0.01f),
        new Vector2(-0.4f, 0.025f),
        new Vector2(-0.1f, 0.026f),
        new Vector2(0.1f, 0.026f),
        new Vector2(0.4f, 0.025f),
        new Vector2(0.47f, 0.01f),
        new Vector2(0.5f, -0.01f),
    };

    /// <summary>
    /// Edge normals lean inward, (0.707, 0.707) on the left and (-0.707, 0.707) on the right,
    /// matching the mirrored slopes.
    /// </summary>
    private static readonly Vector2[] _normals =
    {
        new Vector2(0.707f, 0.707f),
        new Vector2(0.707f, 0.707f),
        new Vector2(0, 1),
        new Vector2(0, 1),
        new Vector2(0, 1),
        new Vector2(0, 1),
        new Vector2(-0.707f, 0.707f),
        new Vector2(-0.707f, 0.707f),
    };

    private RoadCrossSection roadCrossSection = new RoadCrossSection(_points, _normals);
}
