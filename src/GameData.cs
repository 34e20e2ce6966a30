/*
 * Holds the shared game state on the GameController object: scrolling and obstacle speeds, spawn
 * and despawn points, the pause flag, the coin total, the high score, the selected car and which
 * cars are unlocked. Other scripts find it by tag and read the speeds either every frame or once
 * at Start. speedUp raises the speeds by 20% and passes the change on to the road scroller and the
 * spawner. Stored values go through PlayerPrefs, and the load methods must run before the matching
 * getters or queryLockStr return saved data.
 */
using UnityEngine;

public class GameData : MonoBehaviour {

    //speeds
    public float roadSpeed;
    public float pathSpeed;
    public float groundSpeed;   //increases speed of obstacle, ground and path object objects
    public int playerSpeed;
    public int wheelSpeed;
    public float obstacleSpeed;

    public Transform spawn;
    public Transform despawn;
    public GameObject spawner;
    public AudioClip[] music;
    private AudioSource musicPlayer;

    private float highscore;
    private int totalCoins;
    private int selectedCar;
    private bool increaseScrollFlag = false;    //update other objects when road speed is changed
    /// <summary>
    /// Starts true, so nothing that checks getPaused moves until playGame or resumeGame clears it.
    /// </summary>
    private bool paused = true;
    string lockString = "defauuult";
    /// <summary>
    /// One character per car index, where '1' means unlocked; stays null until loadPurchaseIndex
    /// runs.
    /// </summary>
    char[] lockArray;
    //references
    roadMovementControl roads;

    public float getRoadSpeed()
    {
        return roadSpeed;
    }

    public float getPathSpeed()
    {
        return pathSpeed;
    }

    public float getGroundSpeed()
    {
        return groundSpeed;
    }

    public int getWheelSpeed()
    {
        return wheelSpeed;
    }
    public int getPlayerSpeed()
    {
        return playerSpeed;
    }

    public float getHighScore()
    {
        return highscore;
    }

    public float getTotalCoins()
    {
        return totalCoins;
    }

    public float getObstacleSpeed()
    {
        return obstacleSpeed;
    }

    public Vector3 getSpawnPoint()
    {
        return spawn.position;
    }

    public Vector3 getDespawnPoint()
    {
        return despawn.position;
    }

    public int getSelectedCar()
    {
        return selectedCar;
    }

    public bool getPaused()
    {
        return paused;
    }

    public void setPaused(bool value)
    {
        paused = value;
    }

    public bool getScrollFlag()
    {
        return increaseScrollFlag;
    }

    public void setScrollFlag(bool value)
    {
        increaseScrollFlag = value;
    }

    public void setRoadSpeed(float value)
    {
        roadSpeed = value;
    }

    public void setObstacleSpeed(float value)
    {
        obstacleSpeed = value;
    }

    public void addCoins(int newCoins)
    {
        totalCoins += newCoins;
    }

    // Use this for initialization
    void Start () {
        roads = GetComponent<roadMovementControl>();
        // Both the road scroller and the music source are expected on this same GameObject;
        // changeMusic and speedUp depend on Start having run.
        musicPlayer = GetComponent<AudioSource>();
    }

    public void changeMusic()
    {
        // Only cars 4, 5 and 6 (OLD_RED, ICECREAM_TRUCK and OLD_BLACK in
        // PlayerController.playerCar order) change the track; any other car leaves the current
        // clip as it is.
        if(selectedCar == 5)
        {
            musicPlayer.clip = music[0];
            musicPlayer.Play();
        }
        else if(selectedCar == 6)
        {
            musicPlayer.clip = music[1];
            musicPlayer.Play();
        }
        else if(selectedCar == 4)
        {
            musicPlayer.clip = music[2];
            musicPlayer.Play();
        }
    }

    //increase scrolling speed
    public void speedUp()
    {
        
        // Each speed grows by a fifth, for example a roadSpeed of 10 becomes 12; repeated calls
        // compound, so 10 becomes 12 and then 14.4.
        roadSpeed = roadSpeed + (float)(roadSpeed*0.2);
        pathSpeed = pathSpeed + (float)(pathSpeed*0.2);
        groundSpeed = groundSpeed + (float)(groundSpeed*0.2);
        obstacleSpeed = obstacleSpeed + (float)(obstacleSpeed*0.2);

        // roadMovementControl keeps its own speed, separate from roadSpeed here, so it is scaled
        // from its own current value.
        roads.updateSpeed(roads.getRoadSpeed() + roads.getRoadSpeed()*0.2f);
        spawner.GetComponent<SpawnObjects>().increaseSpawnFrequency();
        increaseScrollFlag = true;
    }

    //check whether a car is unlocked
    public bool queryLockStr(int index)
    {
        if(lockArray[index] == '1')
        {
            return true;
        }
        return false;
    }

    public void purchaseCar(int index, int price)
    {
        // The balance is not checked here; UIController2.purchaseSelectCar makes sure the coins
        // cover the price before calling.
        totalCoins -= price;
        lockArray[index] = '1';
        // Both the unlock and the new balance are written to PlayerPrefs right away.
        savePurchaseIndex();
        saveTotalCoins();
    }



    //save prefs
    public void saveHighScore(float newScore)
    {
        // Only PlayerPrefs is written; the highscore field keeps its old value until loadHighScore
        // runs again.
        PlayerPrefs.SetFloat("highscore", newScore);
    }

    public void saveSelectedCar(int currentCar)
    {
        selectedCar = currentCar;
        PlayerPrefs.SetInt("selectedCar", selectedCar);
    }

    public void savePurchaseIndex()
    {
        lockString = new string(lockArray);
        PlayerPrefs.SetString("bIndex", lockString);
    }

    public void saveTotalCoins()
    {
        PlayerPrefs.SetInt("totalCoins", totalCoins);
    }



    //get values from preferences
    public void loadHighScore()
    {
        highscore = PlayerPrefs.GetFloat("highscore");
        if (highscore == -1)
        {
            highscore = 0;
        }
    }

    public void loadPurchaseIndex()
    {
        if(PlayerPrefs.HasKey("bIndex"))
        {
            lockString = PlayerPrefs.GetString("bIndex");
        }
        else
        {
            // Ten characters with only index 0 unlocked; it is saved at once so later loads find
            // the key.
            lockString = "1000000000";
            PlayerPrefs.SetString("bIndex", lockString);
        }
        lockArray = lockString.ToCharArray();
    }

    public void loadTotalCoins()
    {
        totalCoins = PlayerPrefs.GetInt("totalCoins");
        if(totalCoins == -1)
        {
            totalCoins = 0;
        }
    }

    public void loadSelectedCar()
    {

        // PlayerPrefs.GetInt returns 0 when the key is absent, so the first car is selected on a
        // fresh install.
        selectedCar = PlayerPrefs.GetInt("selectedCar");
        if(selectedCar == -1)
        {
            selectedCar = 0;
        }
    }
}
