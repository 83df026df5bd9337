// Stand-in for Rewired's enums (controller types, axis ranges and poles, input event types, the
// keyboard's keys): the values the game and the stand-in use.
namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
    }

    /// <summary>Which part of an axis a binding or a field stands for.</summary>
    public enum AxisRange
    {
        Full = 0,
        Positive = 1,
        Negative = 2,
    }

    /// <summary>The sign a button or half axis gives to the action it is bound to.</summary>
    public enum Pole
    {
        Positive = 0,
        Negative = 1,
    }

    public enum ControllerElementType
    {
        Axis = 0,
        Button = 1,
    }

    public enum InputActionType
    {
        Axis = 0,
        Button = 1,
    }

    public enum UpdateLoopType
    {
        Update = 0,
    }

    /// <summary>When an input event delegate is called for its action.</summary>
    public enum InputActionEventType
    {
        /// <summary>Every frame.</summary>
        Update = 0,
        /// <summary>Every frame the action's button is held.</summary>
        ButtonPressed = 1,
        /// <summary>The frame the action's button goes down.</summary>
        ButtonJustPressed = 2,
        /// <summary>Every frame the action's button is up.</summary>
        ButtonUnpressed = 3,
        /// <summary>The frame the action's button comes up.</summary>
        ButtonJustReleased = 4,
        /// <summary>Every frame the action's axis is not zero.</summary>
        AxisActive = 5,
        /// <summary>Every frame the action's axis is zero.</summary>
        AxisInactive = 6,
        /// <summary>Every frame the action's axis is not zero, and the frame it comes back to zero.</summary>
        AxisActiveOrJustInactive = 7,
    }

    /// <summary>The keyboard's keys, numbered as Unity numbers them.</summary>
    public enum KeyboardKeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Quote = 39,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Semicolon = 59,
        Equals = 61,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Print = 316,
        Menu = 319,
    }
}
