namespace DRIVE.Tests.Race
{
    /// <summary>
    /// A race's tests: the boot's managers initialized, the game running under Steam (the race
    /// reads the player's Steam name), then the race scene built next to the boot scene.
    /// </summary>
    public abstract class RaceTest : EngineTest
    {
        internal readonly RaceScene race;

        protected RaceTest()
        {
            GameStart.Run();
            race = RaceScene.Build();
        }
    }
}
