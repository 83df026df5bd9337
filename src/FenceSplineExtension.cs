using GeNa.Core;
using UnityEngine;

/// <summary>
/// Base of the GeNa spline extensions that build a fence along their spline under fenceParent:
/// one piece every `spacing` metres, at 0, spacing, 2 × spacing ... up to the spline's length, each
/// facing along the spline. Each kind of fence picks the piece for each place. The Fence*SetupHelper
/// scripts create them by name while a stage is edited. With updateRealtime the fence is rebuilt
/// as soon as the extension is attached to a spline.
/// </summary>
public abstract class FenceSplineExtension : GeNaSplineExtension
{
    public bool updateRealtime;
    public Transform fenceParent;

    protected abstract ScriptableObject Setup { get; }
    protected abstract float Spacing { get; }
    protected abstract bool SnapToGround { get; }
    protected abstract LayerMask GroundMask { get; }

    /// <summary>
    /// The prefab for place index of the places 0 to last, or null to leave the place empty.
    /// </summary>
    protected abstract GameObject PieceAt(int index, int last);

    public override void OnAttach(Spline spline)
    {
        if (updateRealtime)
        {
            BuildFence(spline);
        }
    }

    /// <summary>
    /// Replaces whatever fenceParent holds with a new fence; a 10 m spline with spacing 2 gets six
    /// places, at 0, 2, 4, 6, 8 and 10 m.
    /// </summary>
    private void BuildFence(Spline spline)
    {
        if (Setup == null || fenceParent == null || spline == null)
        {
            return;
        }

        for (int i = fenceParent.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(fenceParent.GetChild(i).gameObject);
        }

        float spacing = Mathf.Max(Spacing, 0.01f);
        int last = Mathf.FloorToInt(spline.Length / spacing);

        for (int i = 0; i <= last; i++)
        {
            var prefab = PieceAt(i, last);
            var sample = spline.GetSampleAtDistance(i * spacing);
            if (sample == null || prefab == null)
            {
                continue;
            }

            var position = sample.Location;
            // Snapping casts down from 10 m above the spline onto the ground layers; where nothing
            // is hit the piece stays on the spline.
            if (SnapToGround &&
                Physics.Raycast(position + Vector3.up * 10f, Vector3.down, out RaycastHit hit, 20f, GroundMask))
            {
                position = hit.point;
            }

            Instantiate(prefab, position, Quaternion.LookRotation(sample.Forward), fenceParent);
        }
    }
}
