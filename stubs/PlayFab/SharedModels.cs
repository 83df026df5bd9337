// Stand-in for the PlayFab SDK's PlayFab.SharedModels: the common bases of every request and
// result model.
namespace PlayFab.SharedModels
{
    public partial class PlayFabRequestCommon
    {
    }

    public partial class PlayFabResultCommon
    {
    }
}
