/*
 * Collecting this object, triggered by any collider, gives one point with a sound, spawns a copy
 * of its score effect at this spot and then destroys the object.
 */
using UnityEngine;

public class SmallObjBehaviour : MonoBehaviour {

    public GameObject scoreEffect;

    PlayerController playerControllerScript;

    // Use this for initialization
    void Start () {
        playerControllerScript = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }

    private void OnTriggerEnter(Collider other)
    {
        playerControllerScript.AddPoints(1, true);
        scoreEffect.SetActive(true);
        Instantiate(scoreEffect, transform.position, Quaternion.identity);
        Destroy(gameObject);

    }
}
