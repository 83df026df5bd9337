// Stand-in for the PlayFab SDK's PlayFab.PlayFabErrorCode: the service's error codes that the game
// names and that the in-memory server answers with (values as the service numbers them).
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Success = 0,
        Unknown = 1,
        InvalidParams = 1000,
        AccountNotFound = 1001,
        InvalidUsernameOrPassword = 1003,
        InvalidTitleId = 1004,
        InvalidEmailAddress = 1005,
        EmailAddressNotAvailable = 1006,
        InvalidUsername = 1007,
        InvalidPassword = 1008,
        UsernameNotAvailable = 1009,
        InvalidSteamTicket = 1010,
        AccountAlreadyLinked = 1011,
        LinkedAccountAlreadyClaimed = 1012,
        ItemNotFound = 1047,
        InvalidVirtualCurrency = 1051,
        NameNotAvailable = 1058,
        InsufficientFunds = 1059,
        NotAuthenticated = 1074,
        NotAuthorized = 1089,
    }
}
