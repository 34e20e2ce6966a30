/*
 * Spawns obstacles and roadside props on two timers while the game is unpaused. Each obstacle
 * spawn picks a size class by weighted random choice, then a random prefab from that class and one
 * of four lanes, and places it 200 units back along x from the lane. Each prop spawn places a
 * large prop on both sides of the road and a small prop on one random side. GameData.speedUp calls
 * increaseSpawnFrequency, which shortens both intervals.
 */
using UnityEngine;

public class SpawnObjects : MonoBehaviour {

    public GameObject[] largeObstacles;
    public int spawnWeightLarge;
    public GameObject[] mediumObstacles;
    public int spawnWeightMedium;
    public GameObject[] smallObstacles;
    public int spawnWeightSmall;

    public GameObject[] largeProps;
    public GameObject[] smallProps;
    public int noSpawnWeight;


    public float spawnFrequency;
    public float propSpawnFrequency;
    public Transform[] spawnPositionsLarge;
    public Transform[] spawnPositionsSmall;
    public Transform[] lanePositions;


    System.Random rand = new System.Random();
    Vector3 spawnPosition = Vector3.zero;
    Quaternion spawnRotation = Quaternion.identity;
    Vector3 offset;
    private int chosenSet;
    private int chosenObj;
    /// <summary>
    /// Seconds since the last obstacle spawn; it can start negative to add a delay after a large
    /// obstacle.
    /// </summary>
    private float timeNextSpawn = 0;
    private float timeNextPropSpawn = 0;
    private int spawnWeightTotal;
    GameData gameController;

    int noProp = 5;
    int roadSide;
    int spawnProp;
    bool largespawn;
    int laneR;
    Quaternion vRotation = Quaternion.identity;
    // Use this for initialization
    void Start () {
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameData>();
        // The weights are summed once, so changing them after Start does not change the odds. For
        // example, large 2, medium 3 and small 5 give a total of 10: rolls 0 to 1 pick large, 2 to
        // 4 pick medium and 5 to 9 pick small.
        spawnWeightTotal = spawnWeightLarge + spawnWeightMedium + spawnWeightSmall;
        offset = new Vector3(200, 0, 0);
    }

    // Update is called once per frame
    void Update() {
        if (!gameController.getPaused())
        {

            //CHECK FOR OBJECT SPAWN
            if (timeNextSpawn >= spawnFrequency)
            {

                //spawn an object
                chosenSet = rand.Next(spawnWeightTotal);
                // rand.Next(4) returns 0 to 3, so lanePositions needs at least four entries.
                laneR = rand.Next(4);

                // Objects appear 200 units toward negative x from the chosen lane's marker.
                spawnPosition = lanePositions[laneR].position - offset;

                //spawn large
                if (chosenSet < spawnWeightLarge)
                {
                    chosenObj = rand.Next(largeObstacles.Length);
                    Instantiate(largeObstacles[chosenObj], spawnPosition, Quaternion.identity);
                    largespawn = true;
                }

                //medium
                else if (chosenSet >= spawnWeightLarge && chosenSet < spawnWeightLarge + spawnWeightMedium)
                {
                    chosenObj = rand.Next(mediumObstacles.Length);
                    Instantiate(mediumObstacles[chosenObj], spawnPosition, Quaternion.identity);
                }

                //small
                else
                {
                    chosenObj = rand.Next(smallObstacles.Length);
                    Instantiate(smallObstacles[chosenObj], spawnPosition, Quaternion.identity);
                }

                if (largespawn)
                {
                    // Starting the timer at -0.2 makes the next spawn after a large obstacle wait
                    // spawnFrequency plus 0.2 seconds.
                    timeNextSpawn = -0.2f;
                    largespawn = false;
                }
                else
                {
                    timeNextSpawn = 0;
                }
            }

            //CHECK FOR PROP SPAWN
            if (timeNextPropSpawn >= propSpawnFrequency && largeProps.Length != 0)
            {
                //spawn a path object
                spawnProp = rand.Next(noProp);

                roadSide = rand.Next(2);
                chosenObj = rand.Next(largeProps.Length);

                spawnPosition = spawnPositionsLarge[0].position;
                // Large props face the road from both sides, turned -90 and 90 degrees about y.
                spawnRotation = Quaternion.Euler(0, -90, 0);
                Instantiate(largeProps[rand.Next(largeProps.Length)], spawnPosition, spawnRotation);

                spawnPosition = spawnPositionsLarge[1].position;
                spawnRotation = Quaternion.Euler(0, 90, 0);
                Instantiate(largeProps[rand.Next(largeProps.Length)], spawnPosition, spawnRotation);

                // roadSide is 0 or 1, so each prop spawn adds exactly one small prop, on the left
                // or the right marker.
                if (roadSide == 0)
                {
                    spawnPosition = spawnPositionsSmall[0].position;
                    spawnRotation = Quaternion.Euler(0, -90, 0);
                    Instantiate(smallProps[rand.Next(smallProps.Length)], spawnPosition, spawnRotation);
                }
                else if (roadSide == 1)
                {
                    spawnPosition = spawnPositionsSmall[1].position;
                    spawnRotation = Quaternion.Euler(0, 90, 0);
                    Instantiate(smallProps[rand.Next(smallProps.Length)], spawnPosition, spawnRotation);
                }
                // Resetting to 0 rather than subtracting the interval drops whatever time overshot
                // it.
                timeNextPropSpawn = 0;
            }

            //track time each frame
            timeNextSpawn += Time.deltaTime;
            // The timers only advance while unpaused, so pausing freezes the spawn schedule as
            // well.
            timeNextPropSpawn += Time.deltaTime;
        }
    }

    //increase spawning frequency
    public void increaseSpawnFrequency()
    {
        // Each difficulty step cuts 0.08 s from the obstacle interval and 0.2 s from the prop
        // interval; for example, an interval of 1.0 becomes 0.6 after five steps.
        spawnFrequency -= 0.08f;
        propSpawnFrequency -= 0.2f;
    }

}
