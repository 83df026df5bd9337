using GeNa.Core;
using UnityEngine;

/// <summary>
/// GeNa spline extension that builds a fence along its spline under fenceParent from the setup's
/// fence pieces taken in their array order, one every `spacing` metres and starting over after the
/// last, each facing along the spline. FenceOrderedSetupHelper creates it by name while a stage is
/// edited. With updateRealtime the fence is rebuilt as soon as the extension is attached to a
/// spline.
/// </summary>
public class FenceOrderedExtension : GeNaSplineExtension
{
    public FenceOrderedExtensionSetup fenceSetup;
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
    /// Replaces whatever fenceParent holds with a new fence. With pieces A, B, C on a 10 m spline
    /// and spacing 2, the pieces at 0, 2, 4, 6, 8, 10 m are A, B, C, A, B, C.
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

        var pieces = fenceSetup.fencePrefabs;
        if (pieces == null || pieces.Length == 0)
        {
            return;
        }

        float spacing = Mathf.Max(fenceSetup.spacing, 0.01f);
        int last = Mathf.FloorToInt(spline.Length / spacing);

        for (int i = 0; i <= last; i++)
        {
            var prefab = pieces[i % pieces.Length];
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
