/*
 * Sends any collider entering this trigger straight to the player's chanceToLive, which either
 * offers a revive or ends the run.
 */
using UnityEngine;

public class LargeObjBehaviour : MonoBehaviour {

	PlayerController playerControllerScript;

	// Use this for initialization
	void Start () {
		playerControllerScript = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
	}

    private void OnTriggerEnter(Collider other)
    {
        playerControllerScript.chanceToLive();
    }
}
