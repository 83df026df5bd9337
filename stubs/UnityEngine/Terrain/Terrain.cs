// Stand-in for Unity's UnityEngine.Terrain and TerrainData: a height map kept in memory, heights
// from 0 to 1 of the terrain's height, indexed [y, x] as in Unity.
using System;

namespace UnityEngine
{
    public sealed partial class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }

        /// <summary>
        /// The height of the terrain surface under the world position, relative to the
        /// terrain's position, interpolated between the four nearest samples.
        /// </summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            if (terrainData == null) return 0f;
            var local = worldPosition - transform.position;
            return terrainData.InterpolatedHeight(local.x, local.z);
        }
    }

    public sealed partial class TerrainData : Object
    {
        private int resolution = 33;
        private float[,] heights = new float[33, 33];

        /// <summary>The world size covered: width, full height, length.</summary>
        internal Vector3 worldSize = new Vector3(1000f, 600f, 1000f);

        public TerrainData()
        {
        }

        /// <summary>Samples per side.</summary>
        public int heightmapResolution => resolution;

        /// <summary>A copy of the block [yBase..yBase+height, xBase..xBase+width].</summary>
        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            if (xBase < 0 || yBase < 0 || width < 0 || height < 0 || xBase + width > resolution || yBase + height > resolution)
            {
                throw new ArgumentException("Trying to access out-of-bounds terrain height information.");
            }
            var block = new float[height, width];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++) block[y, x] = heights[yBase + y, xBase + x];
            }
            return block;
        }

        /// <summary>Writes the block at (xBase, yBase); values are clamped to 0..1.</summary>
        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            var height = heights.GetLength(0);
            var width = heights.GetLength(1);
            if (xBase < 0 || yBase < 0 || xBase + width > resolution || yBase + height > resolution)
            {
                throw new ArgumentException("Trying to access out-of-bounds terrain height information.");
            }
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++) this.heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
            }
        }

        internal float InterpolatedHeight(float localX, float localZ)
        {
            var fx = Mathf.Clamp01(worldSize.x == 0f ? 0f : localX / worldSize.x) * (resolution - 1);
            var fz = Mathf.Clamp01(worldSize.z == 0f ? 0f : localZ / worldSize.z) * (resolution - 1);
            var x0 = (int)fx;
            var z0 = (int)fz;
            var x1 = Math.Min(x0 + 1, resolution - 1);
            var z1 = Math.Min(z0 + 1, resolution - 1);
            var tx = fx - x0;
            var tz = fz - z0;
            var a = Mathf.Lerp(heights[z0, x0], heights[z0, x1], tx);
            var b = Mathf.Lerp(heights[z1, x0], heights[z1, x1], tx);
            return Mathf.Lerp(a, b, tz) * worldSize.y;
        }
    }
}
