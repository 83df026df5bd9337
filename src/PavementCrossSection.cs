/*
 * Hands GeNa's road tool a fixed pavement profile: four points across the width, each paired by
 * index with a normal.
 */
using GeNa.Core;
using UnityEngine;

public class PavementCrossSection : RoadCrossSectionOverride
{
    public override RoadCrossSection GetRoadCrossSection()
    {
        return roadCrossSection;
    }

    /// <summary>
    /// x runs across the section and y is height. The kerb rises from -0.01 to 0.025 in the first
    /// 0.1 and drops back to -0.01 at x = 0.01.
    /// </summary>
    private static readonly Vector2[] _points =
    {
        new Vector2(-0.5f, -0.01f),
        new Vector2(-0.4f, 0.025f),
        new Vector2(-0.01f, 0.026f),
        new Vector2(0.01f, -0.01f),
    };

    private static readonly Vector2[] _normals =
    {
        new Vector2(0.707f, 0.707f),
        new Vector2(0, 1),
        new Vector2(0, 1),
        new Vector2(-1, 0),
    };

    private RoadCrossSection roadCrossSection = new RoadCrossSection(_points, _normals);
}
