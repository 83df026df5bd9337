// Stand-in for the PlayFab SDK's PlayFab.PlayFabError: what an error callback receives when the
// in-memory server refuses a call.
namespace PlayFab
{
    public partial class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        /// <summary>The API path of the failed call, e.g. "/Client/LoginWithSteam".</summary>
        internal string ApiEndpoint;

        internal PlayFabError(string apiEndpoint, PlayFabErrorCode error, string errorMessage)
        {
            ApiEndpoint = apiEndpoint;
            Error = error;
            ErrorMessage = errorMessage;
        }

        /// <summary>One line naming the call, the error code and the message.</summary>
        public string GenerateErrorReport()
        {
            return $"{ApiEndpoint}: {Error} ({(int)Error}): {ErrorMessage}";
        }
    }
}
