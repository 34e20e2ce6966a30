using UnityEngine;

public class animateWheels2 : MonoBehaviour {

	public GameObject[] wheels;
	GameObject parameters;
	int turnSpeed;

	// Use this for initialization
	void Start () {
		parameters = GameObject.FindGameObjectWithTag("GameController");
		turnSpeed = parameters.GetComponent<GameData>().getWheelSpeed();
		
	}
	
	// Update is called once per frame
	void Update () {
		// Same as animateWheels but turns around y; the speed is read only once.
		foreach(GameObject wheel in wheels)
		{
			wheel.transform.Rotate (0 , -Time.deltaTime * turnSpeed, 0 );
		}    
	}
}
