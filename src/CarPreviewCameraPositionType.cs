/// <summary>
/// The framings of the car preview camera; each CarPreviewCameraPosition preset is tagged with one.
/// </summary>
public enum CarPreviewCameraPositionType
{
    Front,
    Career,
    CareerSelection,
    Pause
}
