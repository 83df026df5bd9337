/*
 * Each frame, reads the steering, acceleration and handbrake axes of the Rewired player chosen by
 * playerId into private fields.
 */
using UnityEngine;
using Rewired;

public class RewiredInputTester : MonoBehaviour
{
    public int playerId;

    Rewired.Player player;
    private float steering;
    private float acceleration;
    private float handbrake;

    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
        GetInput();
    }

    void GetInput()
    {
        // The player is looked up again on every call, so changing playerId at runtime takes
        // effect on the next frame.
        player = ReInput.players.GetPlayer(playerId);

        steering = player.GetAxis("Steering");
        acceleration = player.GetAxis("Acceleration");
        handbrake = player.GetAxis("Handbrake");
    }
}
