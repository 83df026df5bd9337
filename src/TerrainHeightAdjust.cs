/*
 * Rescales the terrain heightmap by previousTerrainHeight / newTerrainHeight, always starting from
 * heights cached on the first AdjustHeight call, so repeated calls do not compound.
 * RestorePreviousTerrain writes that cache back, and CleanUpTerrainData drops it so the next
 * AdjustHeight re-reads the current terrain.
 */
using UnityEngine;

public class TerrainHeightAdjust : MonoBehaviour
{
    public Terrain terrain;

    public float previousTerrainHeight = 2048f;
    public float newTerrainHeight = 512f;

    //just reference, data in terrain itself
    private float[,] originalTerrainHeights;

    public void AdjustHeight()
    {
        if (terrain == null)
        {
            return;
        }

        int width;
        int height;
        // Example: 2048 / 512 gives 4, so a stored height of 0.1 becomes 0.4.
        float scale = previousTerrainHeight / newTerrainHeight;

        //pprocessing to get original terrain
        if (originalTerrainHeights == null)
        {
            TerrainData terrainData = terrain.terrainData;
            width = terrainData.heightmapResolution;
            height = terrainData.heightmapResolution;
            originalTerrainHeights = terrainData.GetHeights(0, 0, width, height);
        }
        else
        {
            // Uses the cached dimensions, not the terrain's current resolution.
            width = originalTerrainHeights.GetLength(0);
            height = originalTerrainHeights.GetLength(1);
        }

        // Scaling a clone leaves the cache unchanged for later calls.
        float[,] adjustedTerrainHeights = originalTerrainHeights.Clone() as float[,];

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                adjustedTerrainHeights[x, y] *= scale;
            }
        }

        terrain.terrainData.SetHeights(0, 0, adjustedTerrainHeights);
    }

    public void CleanUpTerrainData()
    {
        //Clear old data
        originalTerrainHeights = null;
        Debug.Log("Deleting original terrain data");
    }

    public void RestorePreviousTerrain()
    {
        if (originalTerrainHeights == null)
        {
            return;
        }

        // Leaves the cache in place, so a later AdjustHeight still scales from the same base.
        terrain.terrainData.SetHeights(0, 0, originalTerrainHeights);
    }
}
