/*
 * Refills the player's fuel through AddFuel when any collider enters this trigger, then destroys
 * the pickup.
 */
using UnityEngine;

public class fuelPickupBehaviour : MonoBehaviour {

    PlayerController playerControllerScript;

    // Use this for initialization
    void Start () {
        playerControllerScript = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }

    private void OnTriggerEnter(Collider other)
    {
        playerControllerScript.AddFuel();
        Destroy(gameObject);
    }
}
