using GeNa.Core;
using UnityEngine;

/// <summary>
/// GeNa spline extension that builds a fence along its spline under fenceParent: the setup's start
/// piece, then its fence pieces in their array order, one every `spacing` metres, then its end
/// piece, each facing along the spline. FenceSetupHelper creates it by name while a stage is
/// edited. With updateRealtime the fence is rebuilt as soon as the extension is attached to a
/// spline.
/// </summary>
public class FenceExtension : GeNaSplineExtension
{
    public FenceExtensionSetup fenceSetup;
    public bool updateRealtime;
    public Transform fenceParent;

    public override void OnAttach(Spline spline)
    {
        if (updateRealtime)
        {
            BuildFence(spline);
        }
    }

    /// <summary>
    /// Replaces whatever fenceParent holds with a new fence. Pieces go at 0, spacing, 2 × spacing
    /// ... up to the spline's length, so a 10 m spline with spacing 2 gets six pieces: the start
    /// piece, four fence pieces and the end piece.
    /// </summary>
    private void BuildFence(Spline spline)
    {
        if (fenceSetup == null || fenceParent == null || spline == null)
        {
            return;
        }

        for (int i = fenceParent.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(fenceParent.GetChild(i).gameObject);
        }

        var pieces = fenceSetup.fencePrefabs ?? new GameObject[0];
        float spacing = Mathf.Max(fenceSetup.spacing, 0.01f);
        int last = Mathf.FloorToInt(spline.Length / spacing);
        int next = 0;

        for (int i = 0; i <= last; i++)
        {
            GameObject prefab;
            if (i == 0 && fenceSetup.fenceStartPrefab != null)
                prefab = fenceSetup.fenceStartPrefab;
            else if (i == last && fenceSetup.fenceEndPrefab != null)
                prefab = fenceSetup.fenceEndPrefab;
            else if (pieces.Length > 0)
                prefab = pieces[next++ % pieces.Length];
            else
                continue;

            var sample = spline.GetSampleAtDistance(i * spacing);
            if (sample == null || prefab == null)
            {
                continue;
            }

            var position = sample.Location;
            // Snapping casts down from 10 m above the spline onto the ground layers; where nothing
            // is hit the piece stays on the spline.
            if (fenceSetup.snapToGround &&
                Physics.Raycast(position + Vector3.up * 10f, Vector3.down, out RaycastHit hit, 20f, fenceSetup.groundMask))
            {
                position = hit.point;
            }

            Instantiate(prefab, position, Quaternion.LookRotation(sample.Forward), fenceParent);
        }
    }
}
