using UnityEngine;

/// <summary>
/// Removes the object one second after its first frame; firstTime keeps the timer from being
/// restarted every frame.
/// </summary>
public class DestroyEffect : MonoBehaviour {
	private bool firstTime = true;
	// Update is called once per frame
	void Update () {
		if (firstTime) {
            firstTime = false;
            Destroy(gameObject, 1);
		}  
	}
}
