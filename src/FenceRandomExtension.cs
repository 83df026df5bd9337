using UnityEngine;

/// <summary>
/// Fence of the setup's pieces, each place drawn at random from the whole array.
/// FenceRandomSetupHelper creates it by name.
/// </summary>
public class FenceRandomExtension : FenceSplineExtension
{
    public FenceRandomExtensionSetup fenceSetup;

    protected override ScriptableObject Setup => fenceSetup;
    protected override float Spacing => fenceSetup.spacing;
    protected override bool SnapToGround => fenceSetup.snapToGround;
    protected override LayerMask GroundMask => fenceSetup.groundMask;

    protected override GameObject PieceAt(int index, int last)
    {
        var pieces = fenceSetup.fencePrefabs;
        return pieces == null || pieces.Length == 0 ? null : pieces[Random.Range(0, pieces.Length)];
    }
}
