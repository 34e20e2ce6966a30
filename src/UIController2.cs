/*
 * Drives the UI screens and the in-game HUD and runs the rewarded-advert flows. PlayerController
 * and GameData call in to refresh hearts, fuel, stars and distance and to show the advert or end
 * screen, and changeToScreen shows one screen at a time by index. Advert results arrive in
 * HandleShowResult, which mostly sets flags. Update then acts on those flags on the next frame:
 * granting a revive, killing the player, showing an error panel or adding 100 coins. isCoinReward
 * decides whether an advert pays coins or a revive.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UIController2 : MonoBehaviour {

    public GameObject[] screens;
    
    public Text distanceText;
    public Image fuelBar;
    public Image[] hearts;
    public Image[] stars;

    public Text EndCoins;
    public Text EndDistance;
    public Text highsocre;
    public  Text endScreenTotalCoins;
    public Image highscoreBanner;
    public GameObject bonusCoinPanel;
    public Text feedbackReport;
    public Text opScreenTotalCoins;
    public GameObject[] adGroup;
    public Button[] carSelectButtons;

    
    PlayerController playerController;
    GameData gameController;
    /// <summary>
    /// Flags set by HandleShowResult and consumed, then cleared, by Update.
    /// </summary>
    private bool allowRespawn = false;
    private bool skipped = false;
    private bool connectionFailure = false;
    private bool giveExtraCoins = false;
    /// <summary>
    /// Once mayEarnExtraCoin sets it, it stays true for the rest of this scene load, so any later
    /// advert pays coins instead of a revive.
    /// </summary>
    private bool isCoinReward = false;

    System.Random rand = new System.Random();
    int price;

    // Use this for initialization
    void Start () {
        playerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameData>();
        gameController.loadHighScore();
        gameController.loadTotalCoins();
        opScreenTotalCoins.text = gameController.getTotalCoins().ToString();
        // Index 1 is the screen shown at launch; play uses 0, death uses 2 and the revive advert
        // uses 4.
        changeToScreen(1);
        fuelBar.fillAmount = 1;
        // queryLockStr reads the lock string, which in this code is loaded only by
        // PlayerController.Start, so that Start must run before this one.
        setUnockedItems();
	}
	
	// Update is called once per frame
	void Update () {
        if(allowRespawn)
        {
            // A revive restores one heart and 20 fuel and then shows the resume panel; the game
            // stays paused until resumeGame is called.
            playerController.addHealth();
            playerController.AddFuel();
            allowRespawn = false;
            showResume();
        }
        if(skipped)
        {
            playerController.KillPlayer();
            skipped = false;
        }
        if(connectionFailure)
        {
            connectionFailure = false;
            showFailureMessage();
        }
        if(giveExtraCoins)
        {
            gameController.addCoins(100);
            gameController.saveTotalCoins();
            feedbackReport.text = "+ 100 coins";
            giveExtraCoins = false;
        }
	}

    public void setUnockedItems()
    {
        // Button index i is also the lock string index and the playerCar value.
        for(int i = 0; i < carSelectButtons.Length; i++)
        {
            if(gameController.queryLockStr(i))
            {
              carSelectButtons[i].GetComponent<unlockButton>().unlockSelection();
            }
        }
    }

    public void showFailureMessage()
    {
        // adGroup[3] is the error panel, and showResume shows adGroup[0] instead.
        adGroup[0].SetActive(false);
        adGroup[1].SetActive(false);
        adGroup[2].SetActive(false);
        adGroup[3].SetActive(true);
    }

    public void showResume()
    {
        adGroup[0].SetActive(true);
        adGroup[1].SetActive(false);
        adGroup[2].SetActive(false);
        adGroup[3].SetActive(false);
    }


    //resume play after free lift
    public void resumeGame()
    {
        changeToScreen(0);
        gameController.setPaused(false);
    }


    //restart game from main menu
    public void restartGame()
    {
        Application.LoadLevel(0);
    }

    public void quitGame()
    {
        Application.Quit();
    }

    public void playAdvert()
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = HandleShowResult;
        Advertisement.Show("rewardedVideo", options);
    }

    //HANDLE ADVERT RESUILT
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // A finished advert pays 100 coins if it was the bonus offer, otherwise it allows
                // the revive.
                if(isCoinReward)
                {
                    giveExtraCoins = true;
                    bonusCoinPanel.SetActive(false);
                }
                else
                {
                    allowRespawn = true;
                }
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                if(isCoinReward)
                {
                    feedbackReport.text = "Video Skipped";
                    bonusCoinPanel.SetActive(false);
                }
                else
                {
                    // Skipping a revive advert ends the run through KillPlayer on the next Update.
                    allowRespawn = false;
                    skipped = true;
                }
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                if(isCoinReward)
                {
                    feedbackReport.text = "SERVER ERROR";
                    bonusCoinPanel.SetActive(false);
                }
                else
                {
                    // On failure the player stays paused on the advert screen with the error panel
                    // shown.
                    allowRespawn = false;
                    connectionFailure = true;
                }
                break;
        }
    }

    //start game and set play flag value
    public void playGame()
    {
        changeToScreen(0);
        // The music is chosen from the car selected before play starts.
        gameController.changeMusic();
        gameController.setPaused(false);
    }

    public void UpdateScore()
    {

    }

    public void UpdateStartScreenCoins()
    {
        opScreenTotalCoins.text = gameController.getTotalCoins().ToString();
    }

    //update fuel UI bar
    public void UpdateFuel()
    {
        // Fuel runs from 0 to 100 and maps to a fill of 0 to 1, so 64 fuel shows 0.64.
        fuelBar.fillAmount = playerController.getFuel()/100;
    }

    //update the displayed star rating
    public void UpdateStars()
    {
        for(int i =0; i < 5; i++)
        {
            // Stars are only switched on here, never off, which fits a rating that only grows
            // during a run.
            if(i < playerController.getStarRating())
            {
                stars[i].gameObject.SetActive(true);
            }
        }
    }

    //update live view
    public void Updatehearts()
    {
        for(int i =0; i < 3; i++)
        {
            // With health 2, hearts 0 and 1 are shown and heart 2 is hidden.
            if(i < playerController.getHealth())
            {
              hearts[i].enabled = true;
            }
            else
            {
                  hearts[i].enabled = false;
            }
        }
    }

    //update in play distance count
    public void UpdateDistance()
    {
        // "F1" gives one decimal place, so a distance of 2.5 shows as "2.5".
        distanceText.text = playerController.getDistance().ToString("F1");
    }

    //when player dies display endscreen with final score
    public void updateEndScreenScore()
    {
        EndCoins.text = playerController.getTotalPoints().ToString();
        endScreenTotalCoins.text = gameController.getTotalCoins().ToString();
    }

    //new game on main menu start - high score stored
    public void updateHighScore()
    {
        highsocre.text = gameController.getHighScore().ToString();
    }

    //player death show end screen
    public void showEndScreen()
    {
        changeToScreen(2);
        showEndDistanceScore();
        // showEndCoins adds this run's coins before saveTotalCoins stores the new total.
        showEndCoins();
        showPreviousHighScore();
        mayEarnExtraCoin();
        gameController.saveTotalCoins();
        // The comparison uses the high score loaded at Start; saveHighScore writes only
        // PlayerPrefs, so the in-memory value stays the same until loadHighScore runs again.
        if(gameController.getHighScore() < playerController.getDistance()) {
            highscoreBanner.gameObject.SetActive(true);
            gameController.saveHighScore(playerController.getDistance());
        }
    }

    //final distance player travelled
    public void showEndDistanceScore()
    {
        EndDistance.text = playerController.getDistance().ToString("F1");
    }

    //may earn extra coins by showing advert
    public void mayEarnExtraCoin()
    {
        // rand.Next(5) < 1 gives a one-in-five chance, and the offer appears at most once while
        // isCoinReward is set.
        if(rand.Next(5) < 1 && !isCoinReward)
        {
            bonusCoinPanel.SetActive(true);
            isCoinReward = true;
        }
    }

    //add collected coins to total
    public void showEndCoins()
    {
        // This shows the total before this run's coins are added below.
        endScreenTotalCoins.text = gameController.getTotalCoins().ToString();
        int finalScore = 0;
        if(playerController.getStarRating() != 0)
        {
            // Points are multiplied by the star rating, so 15 points with 2 stars give 30 coins,
            // while 15 points with no stars give 15.
            finalScore = playerController.getTotalPoints()*playerController.getStarRating();
        }
        else
        {
            finalScore = playerController.getTotalPoints();
        }
        EndCoins.text = "+ "+finalScore.ToString();
        gameController.addCoins(finalScore);
    }

    //player best distance travelled
    public void showPreviousHighScore()
    {
        highsocre.text = gameController.getHighScore().ToString("F1");
    }


    //show advert to let player earn free life
    public void showAdScreen()
    {
        // Pausing first stops the world and the distance timer while the revive offer is on
        // screen.
        gameController.setPaused(true);
        changeToScreen(4);
    }


    //change active screen object
    public void changeToScreen(int index)
    {
        for(int i = 0; i < screens.Length; i++)
        {
            screens[i].SetActive(false);
        }
        // Every screen is hidden and then only the requested index is shown.
        screens[index].SetActive(true);
    }


    //unlock cars if player has enough coins, else switch to requested car
    public void purchaseSelectCar(int bIndex)
    {
        price = carSelectButtons[bIndex].GetComponent<unlockButton>().getPrice();
        // A car that is already unlocked is simply selected; a locked one is bought if the balance
        // covers its price but is not selected; otherwise nothing happens.
        if(gameController.queryLockStr(bIndex))
        {
            playerController.switchPlayerCar((PlayerController.playerCar)bIndex);
        }
        else if(gameController.getTotalCoins() >= price)
        {
            gameController.purchaseCar(bIndex, price);
            // Also refreshes the end-screen coin texts, so EndCoins shows the run's points without
            // the "+" prefix.
            updateEndScreenScore();
            opScreenTotalCoins.text = gameController.getTotalCoins().ToString();
            carSelectButtons[bIndex].GetComponent<unlockButton>().unlockSelection();
        }
    }

}
