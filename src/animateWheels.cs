/*
 * Spins each assigned wheel about its local x axis at GameData's wheel speed in degrees per
 * second; the speed is read once at Start, and the wheels keep turning even while the game is
 * paused.
 */
using UnityEngine;

public class animateWheels : MonoBehaviour {

    public GameObject[] wheels;
    GameObject parameters;
    int turnSpeed;

    // Use this for initialization
    void Start () {
        parameters = GameObject.FindGameObjectWithTag("GameController");
        turnSpeed = parameters.GetComponent<GameData>().getWheelSpeed();

    }

    // Update is called once per frame
    void Update()
    {
        foreach(GameObject wheel in wheels)
            {
            wheel.transform.Rotate (-Time.deltaTime * turnSpeed, 0, 0);
        }    
    }
}
