using UnityEngine;

public class roadMovementControl : MonoBehaviour {

    public GameObject[] roadsections;   //pieces of road to scroll
    public Transform startPos;
    public Transform endPos;
    Transform lastRoadPiece;
    public float speed;
    Vector3 step;         //movement of platform
    Vector3 lengthAllowance; //avoid collision between road sections
    GameData gameController;

    public float getRoadSpeed()
    {
        return speed;
    }

    // Use this for initialization
    void Start () {
        // Needs at least six sections, with section 5 being the one furthest back at the start.
        lastRoadPiece = roadsections[5].transform;
        step = new Vector3(speed, 0, 0);
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameData>();
        // A section that passes endPos is moved 50 units behind the current last one; this assumes
        // sections are 50 units long.
        lengthAllowance = new Vector3(50, 0, 0);
    }

    public void updateSpeed(float newSpeed)
    {
        // step and speed are kept in sync; step is what actually moves the sections.
        step = new Vector3(newSpeed, 0, 0);
        speed = newSpeed;
    }

    // Update is called once per frame
    void Update () {
        if(!gameController.getPaused())
        {
            foreach(GameObject roadsec in roadsections)
            {
                if(roadsec.transform.position.x >= endPos.position.x)
                {
                    //get position of last platform and move to that
                    roadsec.transform.position = lastRoadPiece.position - lengthAllowance;
                    lastRoadPiece = roadsec.transform;
                }
                roadsec.transform.position += step*Time.deltaTime;
            }
        }
    }
}
