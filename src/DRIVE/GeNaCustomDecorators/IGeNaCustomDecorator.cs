using Cysharp.Threading.Tasks;

namespace DRIVE.GeNaCustomDecorators
{
    /// <summary>
    /// A decorator on a spawned roadblock's child, run by TrackPathController.SpawnRoadblocks in
    /// order of priority (lowest first) after the roadblocks are placed.
    /// </summary>
    public interface IGeNaCustomDecorator
    {
        int GetPriority();

        UniTask Perform();
    }
}
