namespace DRIVE.Particles
{
    /// <summary>
    /// Pooled particle effect that ParticleManager shows; None means a prop uses its own particle
    /// objects instead of a pooled effect.
    /// </summary>
    public enum ParticleType
    {
        None
    }
}
