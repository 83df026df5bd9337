/*
 * Keeps one analytics object as a static instance, gives the player an ID stored in PlayerPrefs so
 * it persists across runs plus a fresh session ID at each start, and counts drives; GetRequest
 * sends an HTTP GET without waiting for the reply.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SimpleAnalytics : MonoBehaviour
{
    public static SimpleAnalytics Instance;

    string playerId;
    string sessionId;
    int drives;

    private void Awake()
    {
        // A later duplicate destroys its own object, so Instance keeps pointing to the first one.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        if (PlayerPrefs.HasKey("demo_analytics_pl"))
        {
            playerId = PlayerPrefs.GetString("demo_analytics_pl");
        }
        else
        {
            playerId = GetUniqueID();
            PlayerPrefs.SetString("demo_analytics_pl", playerId);
        }

        sessionId = GetUniqueID();
    }

    private void OnApplicationQuit()
    {
    }

    void GetRequest(string uri)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get(uri);
        webRequest.SendWebRequest();
    }

    public void AddDrive()
    {
        drives++;
    }

    public string GetUniqueID()
    {
        return DRIVE.Utils.IDFactory.CreateDefinitionId();
    }
}
