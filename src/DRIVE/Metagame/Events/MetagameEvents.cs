/*
 * Event classes passed through the metagame's event loop. Each one implements IEvent and either
 * carries nothing or stores its constructor arguments in public fields.
 */
using DRIVE.CarSetups.Definitions;
using DRIVE.CarSetups.Presets;

namespace DRIVE.Metagame.Events
{
    /// <summary>
    /// Starting event of MetaFlow's loop. Its handler waits for localization, fetches remote
    /// config, starts manager initialization and then opens the welcome popup and home window.
    /// </summary>
    public class LoadingEvent : IEvent { }

    public class OpenHomeWindowEvent : IEvent { }

    public class OpenTeamChooseWindowEvent : IEvent { }

    public class OpenSettingsWindowEvent : IEvent { }

    public class OpenDiscordEvent : IEvent { }

    public class OpenCreditsWindowEvent : IEvent { }

    public class OpenAchievementsEvent : IEvent { }

    /// <summary>
    /// Stores the preset given to the constructor unchanged. A null preset is not rejected.
    /// </summary>
    public class OpenGarageWindowEvent : IEvent
    {
        public PresetConfig carPresetConfig;

        public OpenGarageWindowEvent(PresetConfig presetConfig)
        {
            carPresetConfig = presetConfig;
        }
    }

    public class OpenCustomizeCarWindowEvent : IEvent
    {
        public PresetConfig carPresetConfig;

        public OpenCustomizeCarWindowEvent(PresetConfig presetConfig)
        {
            carPresetConfig = presetConfig;
        }
    }

    public class OpenSelectCarPartWindowEvent : IEvent
    {
        public PresetConfig carPresetConfig;
        public CarPartTypeDefinition carPartTypeDefinition;

        /// <summary>
        /// Needs both the car preset and the part type. The two are stored as given, with no null
        /// check.
        /// </summary>
        public OpenSelectCarPartWindowEvent(PresetConfig presetConfig, CarPartTypeDefinition partTypeDefinition)
        {
            carPresetConfig = presetConfig;
            carPartTypeDefinition = partTypeDefinition;
        }
    }

    public class OpenEndingScreenWindowEvent : IEvent { }

    public class GameplayRestartEvent : IEvent { }

    public class OpenPauseMenuPopupEvent : IEvent { }

    public class OpenWishlistNowPopupEvent : IEvent { }

    public class OpenBuyCarPopupEvent : IEvent
    {
        public PresetConfig carPresetConfig;

        public OpenBuyCarPopupEvent(PresetConfig presetConfig)
        {
            carPresetConfig = presetConfig;
        }
    }

    public class OpenBuyPartPopupEvent : IEvent
    {
        public PresetConfig carPresetConfig;
        public CarPartDefinition carPartDefinition;

        /// <summary>
        /// Stores the preset together with the specific part definition, unlike
        /// OpenSelectCarPartWindowEvent, which stores a part type.
        /// </summary>
        public OpenBuyPartPopupEvent(PresetConfig presetConfig, CarPartDefinition partDefinition)
        {
            carPresetConfig = presetConfig;
            carPartDefinition = partDefinition;
        }
    }

    public class OpenNotEnoughMoneyPopupEvent : IEvent
    {
        public int missingMoney;

        /// <summary>
        /// The amount is stored as given, with no sign or range check. Zero or a negative value
        /// passes through unchanged.
        /// </summary>
        public OpenNotEnoughMoneyPopupEvent(int money)
        {    
            missingMoney = money;
        }
    }

    public class OpenGenericPopupEvent : IEvent
    {
        public string title;
        public string description;

        /// <summary>
        /// Title and description are copied verbatim, so null or empty strings pass through.
        /// </summary>
        public OpenGenericPopupEvent(string targetTitle, string targetDescription)
        {
            title = targetTitle;
            description = targetDescription;
        }
    }

    public class ShowSystemNotificationEvent : IEvent { }

    public class GoBackEvent : IEvent { }

    public class PlayQuickRace : IEvent { }
}
