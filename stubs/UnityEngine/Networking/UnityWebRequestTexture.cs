// Stand-in for Unity's UnityEngine.Networking.UnityWebRequestTexture: a GET request whose
// download handler makes a texture.
namespace UnityEngine.Networking
{
    public static partial class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
            => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
    }
}
