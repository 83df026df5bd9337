using UnityEngine;

/// <summary>
/// Fence of the setup's start piece, then its fence pieces in their array order, then its end
/// piece. FenceSetupHelper creates it by name.
/// </summary>
public class FenceExtension : FenceSplineExtension
{
    public FenceExtensionSetup fenceSetup;

    private int next;

    protected override ScriptableObject Setup => fenceSetup;
    protected override float Spacing => fenceSetup.spacing;
    protected override bool SnapToGround => fenceSetup.snapToGround;
    protected override LayerMask GroundMask => fenceSetup.groundMask;

    /// <summary>
    /// A 10 m spline with spacing 2 gets the start piece, four fence pieces and the end piece.
    /// </summary>
    protected override GameObject PieceAt(int index, int last)
    {
        if (index == 0) next = 0;
        var pieces = fenceSetup.fencePrefabs ?? new GameObject[0];
        if (index == 0 && fenceSetup.fenceStartPrefab != null) return fenceSetup.fenceStartPrefab;
        if (index == last && fenceSetup.fenceEndPrefab != null) return fenceSetup.fenceEndPrefab;
        return pieces.Length > 0 ? pieces[next++ % pieces.Length] : null;
    }
}
