// Stand-in for GeNa's road profiles (GeNa.Core.RoadCrossSection, RoadCrossSectionOverride): a
// profile holds its points and normals; roads are not built here.
using UnityEngine;

namespace GeNa.Core
{
    public partial class RoadCrossSection
    {
        public RoadCrossSection(Vector2[] points, Vector2[] normals)
        {
            Points = points;
            Normals = normals;
        }

        public Vector2[] Points { get; }
        public Vector2[] Normals { get; }
    }

    /// <summary>An asset that gives a road its own cross section.</summary>
    public abstract partial class RoadCrossSectionOverride : ScriptableObject
    {
        public abstract RoadCrossSection GetRoadCrossSection();
    }
}
