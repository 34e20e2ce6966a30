/*
 * Controls the player's car: lane changes from swipes, or from the horizontal axis in the editor,
 * along with health, fuel, points and the distance-based difficulty steps. While GameData is
 * unpaused, Update adds 0.1 to the distance on a timer whose period is speedfactor seconds. Each
 * tick drains fuel, and once a threshold is passed, UpdateSpeed awards a star and speeds the game
 * up. Losing the last heart or running out of fuel goes through chanceToLive, which may offer one
 * advert revive before KillPlayer pauses the game and shows the end screen. Every HUD change is
 * pushed to UIController2.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {

    public enum playerCar  {GREEN_CAR, TAXI, MILK_TRUCK, FORKLIFT, OLD_RED, ICECREAM_TRUCK, OLD_BLACK, FOUR_BY_FOUR, SWAT_TRUCK, TOW_TRUCK };
	public GameObject[] playableCars;
	public Transform[] lanePositions;
	public GameObject smokeEffect;
	public AudioClip smallCrash;
	public AudioClip bigCrash;
	public AudioClip pickUp;
	public AudioSource effectSourse;
	public AudioSource motorSource;
	public AudioClip carHorn;
	public GameObject uiTotal;

    Vector3 direction = Vector3.zero;
    Vector3 newPosition = Vector3.zero;
    /// <summary>
    /// Index into lanePositions, kept between 0 and 3 by the swipe handling; the car starts in lane
    /// 1.
    /// </summary>
    int currentLane = 1;
    int health = 3;
    float speedfactor = 1.5f;
	/// <summary>
	/// One flag per entry of updatePoints, so each distance threshold can award its star only once.
	/// </summary>
	bool[] starLevelActive =  new bool[5]; 
	/// <summary>
	/// Distance thresholds for the five difficulty steps; at the starting speedfactor of 1.5,
	/// reaching 2.5 takes 25 ticks, which is 37.5 seconds.
	/// </summary>
	float[] updatePoints = new float[5] {2.5f, 5f, 10f, 20f, 40f};
	int distanceRewardPoints = 2;
    bool firstTime = true;
    int playerSpeed;
    int totalPoints;
    float fuel;
    UIController2 uiScript;
    int starRating = 0;
    Vector2 touchInitial = Vector2.zero;
    Vector2 touchEnd = Vector2.zero;
    float distance = 0;
    float currentTime = 0;
	bool firstChance = true;
    System.Random rand = new System.Random();
    private GameData gameController;
    private float currentUpdatePoint;
    private float fuelConsumption = 2;
    Touch playerTouch;
    float x;
    float y;


    private playerCar currentCar;

    public int getHealth()
    {
        return health;
    }

    public int getStarRating()
    {
        return starRating;
    }

    public int getTotalPoints()
    {
        return totalPoints;
    }

    public float getDistance()
    {
        return distance;
    }

    public float getSpeedfactor()
    {
        return speedfactor;
    }

    public float getFuel()
    {
        return fuel;
    }

    public void setSpeedfactor(float value)
    {
        speedfactor = value;
    }

    public int getCurrentController()
    {
        return (int)currentCar;
    }

    // Use this for initialization
    void Start () {
        currentUpdatePoint = updatePoints[0];
        // The car snaps to its start lane, and newPosition is set to the same point so the Slerp
        // in Update has no distance to cover.
        transform.position = lanePositions[currentLane].position;
        newPosition = lanePositions[currentLane].position;
        totalPoints = 0;
        fuel = 100;
        playerSpeed = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameData>().getPlayerSpeed();
        uiScript = uiTotal.GetComponent<UIController2>();
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameData>();
        gameController.loadHighScore();
        gameController.loadTotalCoins();
        gameController.loadPurchaseIndex();
        // The selected car has to be loaded before loadPlayerCar reads it on the next line.
        gameController.loadSelectedCar();
        effectSourse.volume = 0.1f;
        loadPlayerCar();
    }

    // Update is called once per frame
    void Update () {
        if(!gameController.getPaused())
        {
            if(firstTime)
            {
                motorSource.Play();
                firstTime = false;
            }

            //editor controls
            if (Application.isEditor)
            {
                direction.z = Input.GetAxis("Horizontal");
                // In the editor the car slides freely by axis input at playerSpeed units per
                // second, with no lane snapping.
                transform.position += direction * (playerSpeed * Time.deltaTime);
            }
            else
            {
                //handle player input
                if (Input.touchCount > 0)
                {
                    playerTouch = Input.touches[0];
                    if (playerTouch.phase == TouchPhase.Began)
                    {
                        touchInitial = playerTouch.position;
                    }
                    else if (playerTouch.phase == TouchPhase.Ended && touchInitial.x >= 0)
                    {
                        touchEnd = playerTouch.position;
                        x = touchEnd.x - touchInitial.x;
                        y = touchEnd.y - touchInitial.y;
                        touchInitial.x = -1;
                        // Only swipes that are mostly horizontal change lane; for example, a start
                        // of (100,200) and an end of (300,220) gives x=200 and y=20, which is a
                        // right swipe.
                        if (Mathf.Abs(x) > Mathf.Abs(y))
                        {
                            if (x > 0)
                            {
                                direction.z = 1;  //player swipes right
                            }
                            else
                            {
                                direction.z = -1; //player swipes left
                            }
                            // Swipes that would leave lanes 0 to 3 keep the car in its current
                            // lane.
                            if (currentLane == 3 && direction.z == 1)
                            {
                                currentLane = 3;
                            }
                            else if (currentLane == 0 && direction.z == -1)
                            {
                                currentLane = 0;
                            }
                            else
                            {
                                currentLane += (int)direction.z;
                            }

                            newPosition = lanePositions[currentLane].position;
                        }
                    }
                }
                // Eases the car toward the target lane each frame rather than jumping to it.
                transform.position = Vector3.Slerp(transform.position, newPosition, Time.deltaTime * 6);
            }
            direction = Vector3.zero;

            currentTime += Time.deltaTime;
            // With speedfactor 1.5, distance grows by 0.1 every 1.5 seconds of unpaused play; each
            // star takes 0.2 off that interval.
            if (currentTime >= speedfactor)
            {
                distance += 0.1f;
                uiScript.UpdateDistance();
                // After the first step, currentUpdatePoint holds the threshold just passed, so
                // UpdateSpeed runs on every later tick, and starLevelActive keeps each step from
                // applying twice.
                if (distance >= currentUpdatePoint)
                {
                    UpdateSpeed();
                }
                decreaseFuel();
                currentTime = 0;
            }
        }
	}
	
	//may switch player car cosmetic only
	public void switchPlayerCar(playerCar cType)
	{
		foreach(GameObject i in playableCars)
		{
			i.SetActive(false);
		}
        // The enum value doubles as the index into playableCars, so the array order must match
        // playerCar.
        playableCars[(int)cType].SetActive(true);
        currentCar = cType;
        gameController.saveSelectedCar((int)currentCar);
	}

    public void loadPlayerCar()
    {
        int carValue = gameController.getSelectedCar();
        // Activates the saved car without deactivating the others.
        playableCars[carValue].SetActive(true);
        currentCar = (playerCar)carValue;
    }

    //reduce fuel at set rate
    public void decreaseFuel()
    {
        // Takes 2 per tick, so a full tank of 100 lasts 50 ticks when no pickup is collected.
        fuel -= fuelConsumption;
        uiScript.UpdateFuel();
        if(fuel <= 0)
        {
             chanceToLive();
        }
    }

    //update game difficulty
    public void UpdateSpeed()
    {
        for(int i = 0; i < updatePoints.Length; i++)
        {
			if(distance >= updatePoints[i] && !starLevelActive[i])
			{
				// Each new step scales the world speeds through GameData, adds a star, shortens
				// the distance tick by 0.2 and awards 20 points; after all five, speedfactor is
				// down from 1.5 to 0.5.
				gameController.speedUp();
				starLevelActive[i] = true;
                currentUpdatePoint = updatePoints[i];
				starRating += 1;
                uiScript.UpdateStars();
				speedfactor -= 0.2f;
				distanceRewardPoints += 2;
				AddPoints(20, true);
			}
        }
    }

    //add player points
    public void AddPoints(int value, bool playsound)
    {
        if (playsound)
        {
            effectSourse.PlayOneShot(pickUp);
        }
        totalPoints += value;
    }

    //refill fuel
    public void AddFuel()
    {
        // The horn plays even when the tank is already full.
        effectSourse.PlayOneShot(carHorn);
        if (fuel < 100)
        {
            fuel += 20;
            // Caps the tank at 100, so 90 plus 20 ends at 100.
            if (fuel > 100)
            {
                fuel = 100;
            }
            uiScript.UpdateFuel();
        }
    }

    //add repair bonus
    public void addHealth()
    {
        // Sets health to exactly one heart rather than adding one; the advert revive in
        // UIController2 relies on this.
        health = 1;
        uiScript.Updatehearts();
    }

    //removes all health from the player
    public void removeAllHealth()
    {
        health = 0;
        uiScript.Updatehearts();
    }

    //remove overall player health
    public void removeHealth()
    {
        health -= 1;
        // Hearts go 3 to 2 (smoke on), 2 to 1 (heavier smoke), then 1 to 0, which hands off to
        // chanceToLive.
        if (health == 2)
        {
            smokeEffect.SetActive(true);
            effectSourse.PlayOneShot(smallCrash);
        }
        else if (health == 1)
        {
            smokeEffect.GetComponent<ParticleSystem>().emissionRate = 10;
            effectSourse.PlayOneShot(smallCrash);
        }
        else if(health == 0)
        {
            chanceToLive();
        }
        uiScript.Updatehearts();
    }

    //chance for free respawn
	public void chanceToLive()
	{
        // Only the first death can offer the advert, and then only when rand.Next(10) returns 0 or
        // 1, a 20% chance; every later death goes to KillPlayer.
        if (firstChance && rand.Next(10) < 2)
		{
            uiScript.showAdScreen();
			firstChance = false;

        }
		else
		{
            KillPlayer();
        }
	}

    //player dies game is restarted
    public void KillPlayer()
    {                     
        //death sound
        effectSourse.PlayOneShot(bigCrash);
        motorSource.Stop();
        health = 0;
        uiScript.Updatehearts();
        // Pausing stops the spawner, the obstacles and the distance timer before the end screen
        // appears.
        gameController.setPaused(true);
        uiScript.showEndScreen();
    }
}
