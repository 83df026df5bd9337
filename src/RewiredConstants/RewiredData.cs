/*
 * Holds integer ids for Rewired input map categories and input actions, so game code can name them
 * instead of using bare numbers. Category has three category ids. Action has forty action ids, and
 * each is tagged with ActionIdFieldInfoAttribute, which gives its category name and display name.
 * Ids are unique across all categories and were not assigned in declaration order, so a field's
 * value can't be inferred from its neighbours. Both classes hold only constants, so there is no
 * state and no call order.
 */
namespace RewiredConstants
{

    /// <summary>
    /// Map category ids run from 0 to 2. These ints and the categoryName strings on the Action
    /// attributes are separate values: nothing here ties PHOTOMODE to "PhotoMode", so renaming or
    /// renumbering one leaves the other unchanged.
    /// </summary>
    public static class Category
    {

        public const int DEFAULT = 0;
        public const int UI = 1;
        public const int PHOTOMODE = 2;

    }

    /// <summary>
    /// Every field is a C# const, so its number is copied into each caller at compile time, and a
    /// changed value only reaches code recompiled against it. Ids run from 0 to 40, and no two
    /// share a value.
    /// </summary>
    public static class Action
    {


        /// <summary>
        /// Steering is 1 while Acceleration, declared after it, is 0, so look values up by name
        /// rather than by position.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Steering")]
        public const int STEERING = 1;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Acceleration")]
        public const int ACCELERATION = 0;

        /// <summary>
        /// Brakes is 21, well apart from the other driving ids, between the UI ids 20 and 22.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Brakes")]
        public const int BRAKES = 21;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Handbrake")]
        public const int HANDBRAKE = 10;

        /// <summary>
        /// GearUp (40) and GearDown (39) hold the two highest ids in the table.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "GearUp")]
        public const int GEARUP = 40;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "GearDown")]
        public const int GEARDOWN = 39;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Car Reset")]
        public const int CAR_RESET = 2;

        /// <summary>
        /// Photo Mode belongs to the Default category, apart from the PM- actions below, which
        /// carry the PhotoMode category and ids 24 to 38.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Photo Mode")]
        public const int PHOTO_MODE = 3;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Slow Motion")]
        public const int SLOW_MOTION = 8;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Change Camera")]
        public const int CHANGE_CAMERA = 9;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "Default", friendlyName = "Pause")]
        public const int PAUSE = 11;

        /// <summary>
        /// UI has horizontal and vertical navigate actions as well as separate up, down, left and
        /// right actions, each with its own id, so reading one id does not report input bound to
        /// another.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Navigate Horizontal")]
        public const int NAVIGATE_HORIZONTAL = 4;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Navigate Vertical")]
        public const int NAVIGATE_VERTICAL = 5;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Navigate Up")]
        public const int NAVIGATE_UP = 16;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Navigate Down")]
        public const int NAVIGATE_DOWN = 15;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Navigate Left")]
        public const int NAVIGATE_LEFT = 13;

        /// <summary>
        /// The Alternate left and right actions are 19 and 20, distinct from Navigate Left (13) and
        /// Navigate Right (14).
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Navigate Left Alternate")]
        public const int NAVIGATE_LEFT_ALTERNATE = 19;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Navigate Right")]
        public const int NAVIGATE_RIGHT = 14;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Navigate Right Alternate")]
        public const int NAVIGATE_RIGHT_ALTERNATE = 20;

        /// <summary>
        /// UI Submit (6) and Cancel (7) are distinct from PM-Submit (33) and PM-Cancel (32), so
        /// checking one pair does not report the other.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Submit")]
        public const int SUBMIT = 6;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Cancel")]
        public const int CANCEL = 7;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Option 1")]
        public const int OPTION_1 = 17;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Option 2")]
        public const int OPTION_2 = 18;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Rotate Delta Horizontal")]
        public const int ROTATE_DELTA_HORIZONTAL = 22;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "UI", friendlyName = "Rotate Delta Vertical")]
        public const int ROTATE_DELTA_VERTICAL = 23;

        /// <summary>
        /// Stick ids don't follow declaration order: Right Stick X is 24 and Y is 27, while Left
        /// Stick Y is 25 and X is 26.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Right Stick X")]
        public const int PM_RIGHT_STICK_X = 24;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Right Stick Y")]
        public const int PM_RIGHT_STICK_Y = 27;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Left Stick X")]
        public const int PM_LEFT_STICK_X = 26;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Left Stick Y")]
        public const int PM_LEFT_STICK_Y = 25;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Option 1")]
        public const int PM_OPTION_1 = 28;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Option 2")]
        public const int PM_OPTION_2 = 34;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Submit")]
        public const int PM_SUBMIT = 33;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Cancel")]
        public const int PM_CANCEL = 32;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-DPad Left")]
        public const int PM_DPAD_LEFT = 31;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-DPad Right")]
        public const int PM_DPAD_RIGHT = 30;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Take Screenshot")]
        public const int PM_TAKE_SCREENSHOT = 29;

        /// <summary>
        /// Shoulder ids run downward, from Left Shoulder 1 at 38 to Right Shoulder 2 at 35.
        /// </summary>
        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Left Shoulder 1")]
        public const int PM_LEFT_SHOULDER_1 = 38;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Left Shoulder 2")]
        public const int PM_LEFT_SHOULDER_2 = 37;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Right Shoulder 1")]
        public const int PM_RIGHT_SHOULDER_1 = 36;

        [Rewired.Dev.ActionIdFieldInfoAttribute(categoryName = "PhotoMode", friendlyName = "PM-Right Shoulder 2")]
        public const int PM_RIGHT_SHOULDER_2 = 35;
    }
}
