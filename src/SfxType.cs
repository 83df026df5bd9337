/// <summary>
/// Kind of impact sound a prop or the car makes. The value indexes SfxManager's sfxClips list, so
/// the list holds one entry per value in this order; None plays nothing.
/// </summary>
public enum SfxType
{
    None,
    Wall
}
