/*
 * Smooths the whole terrain heightmap with an approximate Gaussian made of three successive box
 * blurs, sized by BoxesForGauss with radius as sigma. BlurTerrain reads the full square heightmap,
 * copies it, and alternates between the two arrays so the third pass lands in the copy, which is
 * then written back. Samples outside the map are clamped to the nearest edge.
 */
using UnityEngine;

public class TerrainGaussianBlur : MonoBehaviour
{
    public Terrain terrain;
    public int radius = 10;
    private float[,] originalTerrainHeights;

    public void BlurTerrain()
    {
        if (terrain == null)
        {
            return;
        }

        TerrainData terrainData = terrain.terrainData;
        int width = terrainData.heightmapResolution;
        int height = terrainData.heightmapResolution;

        originalTerrainHeights = terrainData.GetHeights(0, 0, width, height);
        // The second blur pass writes into originalTerrainHeights, so after blurring it holds an
        // intermediate result.
        float[,] targetHeights = originalTerrainHeights.Clone() as float[,];

        GaussBlur(originalTerrainHeights, targetHeights, width, height, radius);

        terrain.terrainData.SetHeights(0, 0, targetHeights);
    }


    private int[] BoxesForGauss(int sigma, int n)
    {
        // Integer arithmetic: sigma 10, n 3 gives 1200/3+1 = 401, sqrt about 20.02, floored to 20
        // and made odd as 19, so the upper size is 21.
        int idealRadius = Mathf.FloorToInt(Mathf.Sqrt((12 * sigma * sigma / n) + 1));
        if (idealRadius % 2 == 0)
        {
            idealRadius--;
        }
        int upperRadius = idealRadius + 2;

        // Counts how many boxes take the smaller size; for sigma 10 this is -120 / -80 = 1.5,
        // which Mathf.Round takes to the even 2, giving sizes 19, 19, 21.
        float adjustedSigma = Mathf.Round((float)(12 * sigma * sigma - n * idealRadius * idealRadius - 4 * n * idealRadius - 3 * n) / (-4 * idealRadius - 4));
        int[] boxSizes = new int[n];
        for (int i = 0; i < n; i++)
        {
            boxSizes[i] = i < adjustedSigma ? idealRadius : upperRadius;
        }

        return boxSizes;
    }

    private void GaussBlur(float[,] sourceArray, float[,] targetArray, int width, int height, int radius)
    {
        int[] boxSizes = BoxesForGauss(radius, 3);

        // Sizes are turned into radii, 9, 9 and 10 for sigma 10, and the three passes alternate
        // direction.
        BoxBlur(sourceArray, targetArray, width, height, (boxSizes[0] - 1) / 2);
        BoxBlur(targetArray, sourceArray, width, height, (boxSizes[1] - 1) / 2);
        BoxBlur(sourceArray, targetArray, width, height, (boxSizes[2] - 1) / 2);
    }

    private void BoxBlur(float[,] sourceArray, float[,] targetArray, int width, int height, int radius)
    {
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                float sum = 0;
                // The window is (2r+1) squared, so a radius of 10 reads 441 samples per cell.
                for (int z = y - radius; z < y + radius + 1; z++)
                {
                    for (int u = x - radius; u < x + radius + 1; u++)
                    {
                        // Edge indices are clamped to the border rather than skipped.
                        int z2 = Mathf.Min(width - 1, Mathf.Max(0, u));
                        int z3 = Mathf.Min(height - 1, Mathf.Max(0, z));
                        sum += sourceArray[z2, z3];
                    }
                }
                // Because edge samples are duplicated, every window has exactly (2r+1) squared
                // samples, so one fixed divisor is correct.
                targetArray[x, y] = sum / ((radius + radius + 1) * (radius + radius + 1));
            }
        }
    }



}
