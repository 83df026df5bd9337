using UnityEngine;

/// <summary>
/// Fence of the setup's pieces taken in their array order, starting over after the last.
/// FenceOrderedSetupHelper creates it by name.
/// </summary>
public class FenceOrderedExtension : FenceSplineExtension
{
    public FenceOrderedExtensionSetup fenceSetup;

    protected override ScriptableObject Setup => fenceSetup;
    protected override float Spacing => fenceSetup.spacing;
    protected override bool SnapToGround => fenceSetup.snapToGround;
    protected override LayerMask GroundMask => fenceSetup.groundMask;

    /// <summary>
    /// With pieces A, B, C the places are A, B, C, A, B, C ...
    /// </summary>
    protected override GameObject PieceAt(int index, int last)
    {
        var pieces = fenceSetup.fencePrefabs;
        return pieces == null || pieces.Length == 0 ? null : pieces[index % pieces.Length];
    }
}
