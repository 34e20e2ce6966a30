/*
 * Moves an object along +x at GameData's current obstacle speed while the game is unpaused, and
 * destroys it once it passes the despawn point's x, which is read once at Start.
 */
using UnityEngine;

public class obstacleMovement : MonoBehaviour {

    Vector3 despawn;
    GameData gameController;

    // Use this for initialization
    void Start () {
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameData>();
        despawn = gameController.getDespawnPoint();
    }

    // Update is called once per frame
    void Update()
    {
        if (!gameController.getPaused())
        {
            // Subtracting a negated step moves the object toward larger x; the speed is read every
            // frame, so speedUp also affects objects already on screen.
            transform.position -= new Vector3(-(Time.deltaTime * gameController.getObstacleSpeed()), 0, 0);
            if (transform.position.x > despawn.x)
            {
                Destroy(gameObject);
            }
        }
    }
}
