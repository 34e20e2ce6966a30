using UnityEngine;

public class rotatey : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Spins at 50 degrees per second around y.
        transform.Rotate(0, -Time.deltaTime*50, 0);
	}
}
