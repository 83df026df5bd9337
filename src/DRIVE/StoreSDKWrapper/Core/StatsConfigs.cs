/*
 * Declares every tracked stat as a static definition that holds its id and the achievements
 * unlocked by reaching goal values. Configs gathers these definitions into a dictionary keyed by
 * stat id, built once on first call. StatDefinition and AchievementDefinition derive their
 * translation keys from their ids, and BaseStatsController compares each goal against the value
 * passed to SetStat.
 */
using System.Collections.Generic;

namespace DRIVE.StoreSDKWrapper.Core
{
    public static class StatsConfigs
    {
        /// <summary>
        /// A single achievement here unlocks once the stat value passed to SetStat reaches 5.
        /// </summary>
        public static readonly StatDefinition PhotosTaken = new StatDefinition(
            id: "STA_PHOTOS_TAKEN",
            achievements: new[] { new AchievementDefinition("ACH_PAPARAZZO", 5) }
        );

        /// <summary>
        /// The three goals are checked independently, so one SetStat call with a value of 100 or
        /// more unlocks all three at once.
        /// </summary>
        public static readonly StatDefinition RacesWon = new StatDefinition(
            id: "STA_RACES_WON",
            achievements: new[]
            {
                new AchievementDefinition("ACH_LOCAL_CELEBRITY", 25),
                new AchievementDefinition("ACH_LOCAL_CHAMPION", 50),
                new AchievementDefinition("ACH_LOCAL_LEGEND", 100),
            }
        );

        /// <summary>
        /// Same tiers as RacesWon: a value of 30 unlocks only the goal of 25, and the others wait
        /// for 50 and 100.
        /// </summary>
        public static readonly StatDefinition Podium = new StatDefinition(
            id: "STA_PODIUM",
            achievements: new[]
            {
                new AchievementDefinition("ACH_HOMETOWN_HERO", 25),
                new AchievementDefinition("ACH_PRO_DRIVER", 50),
                new AchievementDefinition("ACH_HOME_FAVOURITE", 100),
            }
        );

        /// <summary>
        /// The four regional stats share the same shape: one achievement, unlocked at a value of
        /// 10.
        /// </summary>
        public static readonly StatDefinition HolzbergRacesCompleted = new StatDefinition(
            id: "STA_HOLZBERG_RACES",
            achievements: new[] { new AchievementDefinition("ACH_HOLZBERG_RACES", 10) }
        );

        public static readonly StatDefinition DryCrumbsRacesCompleted = new StatDefinition(
            id: "STA_DRYCRUMBS_RACES",
            achievements: new[] { new AchievementDefinition("ACH_DRYCRUMBS_RACES", 10) }
        );

        public static readonly StatDefinition RevontuliRacesCompleted = new StatDefinition(
            id: "STA_REVONTULI_RACES",
            achievements: new[] { new AchievementDefinition("ACH_REVONTULI_RACES", 10) }
        );

        public static readonly StatDefinition VinhVangRacesCompleted = new StatDefinition(
            id: "STA_VINHVANG_RACES",
            achievements: new[] { new AchievementDefinition("ACH_VINHVANG_RACES", 10) }
        );

        /// <summary>
        /// A first SetStat with any value of 1 or more unlocks the first-time achievement; the
        /// second needs 50.
        /// </summary>
        public static readonly StatDefinition CarCustomized = new StatDefinition(
            id: "STA_CAR_CUSTOMIZED",
            achievements: new[]
            {
                new AchievementDefinition("ACH_CAR_CUSTOMIZED_FIRST_TIME", 1),
                new AchievementDefinition("ACH_CAR_CUSTOMIZED", 50)
            }
        );

        /// <summary>
        /// The three car-unlock stats each carry one achievement with a goal of 6.
        /// </summary>
        public static readonly StatDefinition CarsUnlockedCL= new StatDefinition(
            id: "STA_CARS_UNLOCKED_CL",
            achievements: new[] { new AchievementDefinition("ACH_CARS_UNLOCKED_CL", 6) }
        );

        public static readonly StatDefinition CarsUnlockedRS= new StatDefinition(
            id: "STA_CARS_UNLOCKED_RS",
            achievements: new[] { new AchievementDefinition("ACH_CARS_UNLOCKED_RS", 6) }
        );

        public static readonly StatDefinition CarsUnlockedXR = new StatDefinition(
            id: "STA_CARS_UNLOCKED_XR",
            achievements: new[] { new AchievementDefinition("ACH_CARS_UNLOCKED_XR", 6) }
        );

        /// <summary>
        /// The four championship stats unlock their achievement as soon as the stat is set to 1 or
        /// more.
        /// </summary>
        public static readonly StatDefinition ChampionshipCompletedBenzin = new StatDefinition(
            id: "STA_CHAMPIONSHIP_COMPLETED_BENZIN",
            achievements: new[] { new AchievementDefinition("ACH_CHAMPIONSHIP_COMPLETED_BENZIN", 1) }
        );

        public static readonly StatDefinition ChampionshipCompletedGassol = new StatDefinition(
            id: "STA_CHAMPIONSHIP_COMPLETED_GASSOL",
            achievements: new[] { new AchievementDefinition("ACH_CHAMPIONSHIP_COMPLETED_GASSOL", 1) }
        );

        public static readonly StatDefinition ChampionshipCompletedNorthern = new StatDefinition(
            id: "STA_CHAMPIONSHIP_COMPLETED_NORTHERN",
            achievements: new[] { new AchievementDefinition("ACH_CHAMPIONSHIP_COMPLETED_NORTHERN", 1) }
        );

        public static readonly StatDefinition ChampionshipCompletedSteel = new StatDefinition(
            id: "STA_CHAMPIONSHIP_COMPLETED_STEEL",
            achievements: new[] { new AchievementDefinition("ACH_CHAMPIONSHIP_COMPLETED_STEEL", 1) }
        );

        /// <summary>
        /// The highest single goal in this list; one achievement at 1000.
        /// </summary>
        public static readonly StatDefinition StagesCompleted = new StatDefinition(
            id: "STA_STAGES_COMPLETED",
            achievements: new[] { new AchievementDefinition("ACH_STAGES_COMPLETED", 1000) }
        );

        /// <summary>
        /// With a value of 180, only the goal of 150 is met; 200 or more unlocks both.
        /// </summary>
        public static readonly StatDefinition MaxSpeed = new StatDefinition(
            id: "STA_MAX_SPEED",
            achievements: new[]
            {
                new AchievementDefinition("ACH_FEEL_THE_NEED", 150),
                new AchievementDefinition("ACH_FAST_CURIOUS", 200)
            }
        );

        /// <summary>
        /// Four goals in rising order; order does not matter to the check, since every goal is
        /// compared on its own.
        /// </summary>
        public static readonly StatDefinition TotalPlaytime = new StatDefinition(
            id: "STA_PLAYTIME",
            achievements: new[]
            {
                new AchievementDefinition("ACH_TWO_HOURS_LATER", 120),
                new AchievementDefinition("ACH_GETTING_STARTED", 3000),
                new AchievementDefinition("ACH_ARE_WE_THERE", 4500),
                new AchievementDefinition("ACH_TOO_OLD", 7500),
            }
        );

        /// <summary>
        /// Stays null until the first call to Configs, and the same dictionary is returned
        /// afterwards, so changes a caller makes to it persist.
        /// </summary>
        static Dictionary<string, StatDefinition> cachedConfigs;

        public static Dictionary<string, StatDefinition> Configs()
        {
            // The static readonly fields above are initialized before any static method runs, so
            // every definition already exists when the dictionary is filled.
            if (cachedConfigs == null)
            {
                cachedConfigs = new Dictionary<string, StatDefinition>();
                // Add throws on a repeated key, so every stat id listed here must be distinct; a
                // definition not added here is missing from the lookup.
                cachedConfigs.Add(PhotosTaken.id, PhotosTaken);
                cachedConfigs.Add(RacesWon.id, RacesWon);
                cachedConfigs.Add(Podium.id, Podium);
                cachedConfigs.Add(HolzbergRacesCompleted.id, HolzbergRacesCompleted);
                cachedConfigs.Add(DryCrumbsRacesCompleted.id, DryCrumbsRacesCompleted);
                cachedConfigs.Add(RevontuliRacesCompleted.id, RevontuliRacesCompleted);
                cachedConfigs.Add(VinhVangRacesCompleted.id, VinhVangRacesCompleted);
                cachedConfigs.Add(CarCustomized.id, CarCustomized);
                cachedConfigs.Add(CarsUnlockedCL.id, CarsUnlockedCL);
                cachedConfigs.Add(CarsUnlockedRS.id, CarsUnlockedRS);
                cachedConfigs.Add(CarsUnlockedXR.id, CarsUnlockedXR);
                cachedConfigs.Add(ChampionshipCompletedBenzin.id, ChampionshipCompletedBenzin);
                cachedConfigs.Add(ChampionshipCompletedGassol.id, ChampionshipCompletedGassol);
                cachedConfigs.Add(ChampionshipCompletedNorthern.id, ChampionshipCompletedNorthern);
                cachedConfigs.Add(ChampionshipCompletedSteel.id, ChampionshipCompletedSteel);
                cachedConfigs.Add(StagesCompleted.id, StagesCompleted);
                cachedConfigs.Add(MaxSpeed.id, MaxSpeed);
                cachedConfigs.Add(TotalPlaytime.id, TotalPlaytime);
            }
            return cachedConfigs;
        }
    }

    /// <summary>
    /// Ties a stat id to the achievements that depend on it; all fields are readonly, so a
    /// definition cannot change after construction.
    /// </summary>
    public class StatDefinition
    {
        public readonly string id;
        public readonly AchievementDefinition[] achievements;
        public readonly string nameTranslationKey;
        public readonly string descriptionTranslationKey;

        public StatDefinition(string id, AchievementDefinition[] achievements)
        {
            this.id = id;
            this.achievements = achievements;
            // Keys come from the id: "STA_PHOTOS_TAKEN" gives "STA_PHOTOS_TAKEN_NAME" and
            // "STA_PHOTOS_TAKEN_DESCRIPTION".
            nameTranslationKey = id + "_NAME";
            descriptionTranslationKey = id + "_DESCRIPTION";
        }
    }

    public class AchievementDefinition
    {
        public readonly string id;
        public readonly int completionGoal;
        public readonly string nameTranslationKey;
        public readonly string descriptionTranslationKey;

        /// <summary>
        /// The goal is an inclusive threshold: BaseStatsController unlocks when the stat value is
        /// greater than or equal to it.
        /// </summary>
        public AchievementDefinition(string id, int completionGoal)
        {
            this.id = id;
            this.completionGoal = completionGoal;
            // Uses the same suffix scheme as StatDefinition, applied to the achievement id.
            nameTranslationKey = id + "_NAME";
            descriptionTranslationKey = id + "_DESCRIPTION";
        }
    }
}
