/*
 * Takes one heart from the tagged Player's controller when any collider enters this trigger, then
 * destroys the obstacle so it can hit only once.
 */
using UnityEngine;

public class MeduimObjBehaviour : MonoBehaviour {

    public GameObject scoreEffect;
    PlayerController playerControllerScript;

    // Use this for initialization
    void Start () {
        playerControllerScript = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }

    private void OnTriggerEnter(Collider other)
    {

        playerControllerScript.removeHealth();
         Destroy(gameObject);
    }
}
