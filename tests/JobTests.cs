/*
 * xUnit tests that play the game through Host. Each class inherits Run and gives commands such as
 * "play", "wait 0.5" or "car 2", then checks the UI widgets, the player and game-data getters, and
 * PlayerPrefs. They read Host's static ui, player and data, which each Engine.Load replaces, so
 * values are read after the commands that change them. Tests that need saved progress set
 * PlayerPrefs before calling Host.Start, so the scene is built with those values. Expected numbers
 * follow from Host.Build: speeds of 40, a player speed of 10, frames of 1/30 s and car prices of
 * 100 times the index.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuAndRun : Run
{
    [Fact]
    public void MenuShowsSavedCoinsThenPlayStartsTheRunAndItsMusic()
    {
        // Coins and car are saved before Host.Start, so the rebuilt menu shows 120 and car 5's
        // body is the one shown once play starts.
        PlayerPrefs.SetInt("totalCoins", 120);
        PlayerPrefs.SetInt("selectedCar", 5);
        Host.Start();
        Assert.True(ui.screens[1].activeSelf);
        Assert.Equal("120", ui.opScreenTotalCoins.text);
        Do("play");
        Assert.True(ui.screens[0].activeSelf);
        Assert.False(data.getPaused());
        Assert.True(player.playableCars[5].activeSelf);
        var music = data.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Same(data.music[0], music.clip);
    }
}

public class Lanes : Run
{
    [Fact]
    public void SwipesMoveOneLaneAndStopAtTheEdges()
    {
        Play();
        // The car begins in lane 1 (z 6). One right swipe gives lane 2, and swipes past lane 3 or
        // lane 0 leave it at the edge.
        Do("right");
        Assert.Equal(2, Lane());
        Do("right", "right");
        Assert.Equal(3, Lane());
        Do("left", "left", "left", "left");
        Assert.Equal(0, Lane());
    }

    [Fact]
    public void VerticalSwipeKeepsTheLane()
    {
        Play();
        Do("up");
        // An up swipe has no sideways part, so z stays at lane 1's 6.
        Assert.Equal(6, player.transform.position.z, 3);
    }

    [Fact]
    public void InTheEditorTheHorizontalAxisMovesTheCar()
    {
        // Switches Command to the held-axis path instead of swipes.
        Application.isEditor = true;
        Play();
        Do("left", "wait 0.2");
        // 0.2 s is 6 frames, and at playerSpeed 10 that is 2 units, taking z from 6 to 4, between
        // lanes rather than on one.
        Assert.Equal(4, player.transform.position.z, 3);
    }
}

public class World : Run
{
    [Fact]
    public void RoadWrapsAndObstaclesMoveTurnTheirWheelsAndDespawn()
    {
        Play();
        var copy = Put(truck, 3, 30);
        var road = data.GetComponent<roadMovementControl>().roadsections;
        var start = road[0].transform.position.x;
        // At 40 units a second, 0.5 s (15 frames) moves both the truck copy and the road 20 units
        // toward positive x.
        Do("wait 0.5");
        Assert.Equal(-10, copy.transform.position.x, 0);
        // The road scrolls with the obstacles, whatever the frame rate.
        Assert.Equal(start + 20, road[0].transform.position.x, 0);
        Assert.NotEqual(Quaternion.identity, copy.GetComponent<animateWheels>().wheels[0].transform.rotation);
        Assert.NotEqual(Quaternion.identity, player.playableCars[0].GetComponent<animateWheels2>().wheels[0].transform.rotation);
        // Four more seconds carry the copy past despawn at x 20.
        Do("wait 4");
        Assert.DoesNotContain(copy, Engine.objects);
        // Sections 0 to 2 have passed the end in turn, each going behind the last.
        var x = road.Select(r => r.transform.position.x).ToArray();
        Assert.Equal(x.Min(), x[2]);
        var sorted = x.OrderBy(p => p).ToArray();
        // Neighbouring sections stay 50 apart, with up to one frame's movement (40 × 1/30 ≈ 1.33)
        // of slack where a section has just jumped back.
        Assert.All(sorted.Zip(sorted.Skip(1)), pair => Assert.InRange(pair.Second - pair.First, 50 - 40 * Host.Step, 50.01));
    }

    [Theory]
    [InlineData(0, "truck", 0)]
    [InlineData(1, "barrier", 1)]
    [InlineData(4, "fuel", 3)]
    public void SpawnerPutsWeightedObstaclesInLanesAndPropsOnBothSides(int draw, string name, int lane)
    {
        Draw(spawner, draw);
        // 2.1 s is past one spawnFrequency (1.5) and one propSpawnFrequency (2), and short of a
        // second obstacle at 3.
        Do("play", "wait 2.1");
        var spawned = Assert.Single(Engine.objects, o => o.name == name);
        Assert.Equal(lane, Host.Lane(spawned.transform.position));
        // The two building spawn points, z -5 and 20, get one building each, in that order.
        Assert.Equal(new[] { -5f, 20f }, Engine.objects.Where(o => o.name == "building").Select(o => o.transform.position.z));
        Assert.Single(Engine.objects, o => o.name == "tree");
    }
}

public class Contacts : Run
{
    [Fact]
    public void CoinGivesAPointAndAScoreEffectForASecond()
    {
        Play();
        var coin = Put(spawner.smallObstacles[0], 1);
        Do("wait 0.5");
        // A coin is worth one point and leaves the scene on contact.
        Assert.Equal(1, player.getTotalPoints());
        Assert.DoesNotContain(coin, Engine.objects);
        var effect = Assert.Single(Engine.objects, o => o.name == "score effect");
        // The score effect is gone one second later.
        Do("wait 1");
        Assert.DoesNotContain(effect, Engine.objects);
    }

    [Fact]
    public void EachBarrierCostsAHeartWithSmokeAndTheLastGivesTheReviveChance()
    {
        Play();
        Draw(player, 1);
        var barrier = spawner.mediumObstacles[0];
        Put(barrier, 1);
        Do("wait 0.5");
        // Three hearts at the start, and each barrier takes one.
        Assert.Equal(2, ui.hearts.Count(h => h.enabled));
        Assert.True(player.smokeEffect.activeSelf);
        Put(barrier, 1);
        Do("wait 0.5");
        Assert.Equal(1, ui.hearts.Count(h => h.enabled));
        Assert.Equal(10, player.smokeEffect.GetComponent<ParticleSystem>().emissionRate);
        Put(barrier, 1);
        Do("wait 0.5");
        // The third hit, with no heart left, opens the ad screen (4) instead of ending the run.
        Assert.True(ui.screens[4].activeSelf);
    }

    [Fact]
    public void TruckEndsTheRunWhenTheReviveChanceFails()
    {
        Play();
        Draw(player, 2);
        Put(truck, 1);
        Do("wait 0.5");
        // Screen 2 is the end screen, and the game is paused there.
        Assert.True(ui.screens[2].activeSelf);
        Assert.True(data.getPaused());
    }

    [Fact]
    public void ReviveChanceComesOnceInARun()
    {
        Play();
        Draw(player, 0);
        Put(truck, 1);
        // After a watched ad and resume, a second crash goes straight to the end screen, as the
        // revive is offered once per run.
        Do("wait 0.5", "ad", "resume");
        Assert.True(ui.screens[0].activeSelf);
        Put(truck, 1);
        Do("wait 0.5");
        Assert.True(ui.screens[2].activeSelf);
    }
}

public class Fuel : Run
{
    [Fact]
    public void TicksBurnFuelAndAnEmptyTankEndsTheRun()
    {
        Play();
        Draw(player, 9);
        Do("wait 1.6");
        Assert.Equal(0.98, ui.fuelBar.fillAmount, 3);
        // After 80 more seconds the tank is empty and the end screen shows.
        Do("wait 80");
        Assert.Equal(0, player.getFuel());
        Assert.True(ui.screens[2].activeSelf);
    }

    [Fact]
    public void FuelCanAddsTwentyUpToAFullTank()
    {
        Play();
        var can = spawner.smallObstacles[1];
        Put(can, 1, 3);
        Do("wait 0.1");
        // The first can meets a full tank and fuel stays at 100.
        Assert.Equal(100, player.getFuel());
        Do("wait 30");
        // Thirty seconds burn 38, from 100 to 62.
        Assert.Equal(62, player.getFuel());
        Put(can, 1, 3);
        Do("wait 0.1");
        // Each can adds 20: 62 to 82, then 82 to 100, capped, with the bar full.
        Assert.Equal(82, player.getFuel());
        Put(can, 1, 3);
        Do("wait 0.1");
        Assert.Equal(100, player.getFuel());
        Assert.Equal(1, ui.fuelBar.fillAmount);
    }
}

public class Stars : Run
{
    [Fact]
    public void PassingAMarkGivesOneStarAndOneSpeedUp()
    {
        Play();
        Do("wait 45");
        // 45 s gives a distance of 2.9 and the first star.
        Assert.Equal("2.9", ui.distanceText.text);
        Assert.Equal(1, ui.stars.Count(s => s.gameObject.activeSelf));
        Assert.Equal(20, player.getTotalPoints());
        // One speed-up lifts obstacle and road speed from Build's 40 to 48, a 20 percent rise, and
        // spawnFrequency from 1.5 to 1.42.
        Assert.Equal(48, data.getObstacleSpeed(), 3);
        Assert.Equal(48, data.GetComponent<roadMovementControl>().getRoadSpeed(), 3);
        Assert.Equal(1.42, spawner.spawnFrequency, 3);
        Assert.Equal(1.3, player.getSpeedfactor(), 3);
    }
}

public class EndOfRun : Run
{
    [Fact]
    public void EndScreenPaysPointsTimesStarsAndSavesANewBest()
    {
        PlayerPrefs.SetFloat("highscore", 3);
        PlayerPrefs.SetInt("totalCoins", 50);
        Host.Start();
        Play();
        Draw(player, 9);
        Draw(ui, 1);
        Do("wait 40");
        Put(spawner.smallObstacles[1], 1, 3);
        Do("wait 33");
        Put(truck, 1, 3);
        Do("wait 0.1");
        Assert.True(ui.screens[2].activeSelf);
        Assert.Equal("5.1", ui.EndDistance.text);
        // The end screen shows the run's pay, "+ 80", beside the total before it, 50. The saved
        // total is 50 + 80 = 130.
        Assert.Equal("+ 80", ui.EndCoins.text);
        // The old best of 3 shows as 3.0 and is beaten by the 5.1 run, so the banner shows and the
        // new distance is saved.
        Assert.Equal("3.0", ui.highsocre.text);
        Assert.Equal("50", ui.endScreenTotalCoins.text);
        Assert.True(ui.highscoreBanner.gameObject.activeSelf);
        Assert.False(ui.bonusCoinPanel.activeSelf);
        Assert.Equal(130, PlayerPrefs.GetInt("totalCoins"));
        Assert.Equal(player.getDistance(), PlayerPrefs.GetFloat("highscore"));
    }

    [Fact]
    public void WithNoStarThePointsArePaidAsTheyAreAndABetterBestStays()
    {
        PlayerPrefs.SetFloat("highscore", 3);
        Host.Start();
        Play();
        Draw(player, 9);
        Put(spawner.smallObstacles[0], 1, 3);
        Do("wait 0.1");
        Put(truck, 1, 3);
        Do("wait 0.1");
        // With one coin and no star the pay is that one point, "+ 1". The best of 3 stays because
        // this run is shorter.
        Assert.Equal("+ 1", ui.EndCoins.text);
        Assert.False(ui.highscoreBanner.gameObject.activeSelf);
        Assert.Equal(3, PlayerPrefs.GetFloat("highscore"));
        Assert.Equal(1, PlayerPrefs.GetInt("totalCoins"));
    }
}

public class Ads : Run
{
    /// <summary>A crash into a truck after 20 s, when 13 ticks have left 74 fuel.</summary>
    static void Crash(int reviveDraw)
    {
        Play();
        Draw(player, reviveDraw);
        Do("wait 20");
        Put(truck, 1, 3);
        Do("wait 0.1");
    }

    [Fact]
    public void WatchedAdRevivesWithOneHeartAndFuel()
    {
        Crash(0);
        Assert.True(ui.screens[4].activeSelf);
        Do("ad");
        Assert.True(ui.adGroup[0].activeSelf);
        Assert.Equal(1, ui.hearts.Count(h => h.enabled));
        // The revive adds 20 to the 74 left at the crash, giving 94, and restores one heart.
        Assert.Equal(94, player.getFuel());
        Do("resume");
        Assert.True(ui.screens[0].activeSelf);
        Assert.False(data.getPaused());
    }

    [Fact]
    public void SkippedReviveAdEndsTheRun()
    {
        Crash(0);
        Do("ad skip");
        Assert.True(ui.screens[2].activeSelf);
    }

    [Fact]
    public void FailedReviveAdShowsTheFailure()
    {
        Crash(0);
        Do("ad fail");
        // A failed ad keeps the ad screen open with its failure panel, and the game stays paused.
        Assert.True(ui.screens[4].activeSelf);
        Assert.True(ui.adGroup[3].activeSelf);
        Assert.False(ui.adGroup[0].activeSelf);
        Assert.True(data.getPaused());
    }

    [Theory]
    [InlineData("ad", "+ 100 coins", 100)]
    [InlineData("ad skip", "Video Skipped", 0)]
    [InlineData("ad fail", "SERVER ERROR", 0)]
    public void BonusAdPaysOnlyWhenWatched(string command, string feedback, int bonus)
    {
        Draw(ui, 0);
        Crash(9);
        Assert.True(ui.bonusCoinPanel.activeSelf);
        Do(command);
        Assert.Equal(feedback, ui.feedbackReport.text);
        Assert.False(ui.bonusCoinPanel.activeSelf);
        Assert.True(ui.screens[2].activeSelf);
        // Only a finished ad pays 100 into totalCoins. Skipped or failed ads pay nothing and
        // report why.
        Assert.Equal(bonus, PlayerPrefs.GetInt("totalCoins"));
    }
}

public class Garage : Run
{
    static bool Locked(int car) => ui.carSelectButtons[car].GetComponent<unlockButton>().isLocked();

    [Fact]
    public void LockedCarCostsItsPriceAndIsRefusedWithoutEnoughCoins()
    {
        PlayerPrefs.SetInt("totalCoins", 200);
        Host.Start();
        // Car 3 costs 300, more than the 200 saved, so it stays locked and the coins are
        // unchanged.
        Do("screen 3", "car 3");
        Assert.True(Locked(3));
        Assert.Equal("200", ui.opScreenTotalCoins.text);
        // Car 2 costs 200, so it is unlocked and paid for, leaving 0.
        Do("car 2");
        Assert.False(Locked(2));
        Assert.Equal("0", ui.opScreenTotalCoins.text);
        Assert.Equal(0, PlayerPrefs.GetInt("totalCoins"));
        // bIndex holds one digit per car, 1 where unlocked: here cars 0 and 2.
        Assert.Equal("1010000000", PlayerPrefs.GetString("bIndex"));
        Assert.False(player.playableCars[2].activeSelf);
        // Buying does not select the car. A second "car 2" does, switching the shown body and
        // saving selectedCar.
        Do("car 2");
        Assert.True(player.playableCars[2].activeSelf);
        Assert.False(player.playableCars[0].activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("selectedCar"));
    }
}

public class Progress : Run
{
    [Fact]
    public void FirstStartSavesTheDefaultCarLocks()
    {
        // On a first start only car 0 is unlocked, and no boughtIndex key is written.
        Assert.Equal("1000000000", PlayerPrefs.GetString("bIndex"));
        Assert.False(PlayerPrefs.HasKey("boughtIndex"));
    }

    [Fact]
    public void RestartLoadsTheSavedBestCoinsAndCar()
    {
        PlayerPrefs.SetInt("totalCoins", 150);
        Host.Start();
        // Car 1 costs 100 of the 150, leaving 50. The run's single coin point brings the total to
        // 51 after restart.
        Do("screen 3", "car 1", "car 1", "screen 1");
        Play();
        Draw(player, 9);
        Do("wait 1.6");
        Put(spawner.smallObstacles[0], 1, 3);
        Do("wait 0.1");
        Put(truck, 1, 3);
        Do("wait 0.1", "restart");
        Assert.Equal("51", ui.opScreenTotalCoins.text);
        Assert.Equal(0.1f, data.getHighScore());
        Assert.False(ui.carSelectButtons[1].GetComponent<unlockButton>().isLocked());
        Assert.True(player.playableCars[1].activeSelf);
    }

    [Fact]
    public void RestartBuildsTheSceneAgainAndQuitEndsTheGame()
    {
        Play();
        var old = ui.gameObject;
        Do("restart");
        // Engine.Load clears the scene list, so the old UI object is gone and a new menu shows.
        Assert.DoesNotContain(old, Engine.objects);
        Assert.True(ui.screens[1].activeSelf);
        Do("quit");
        Assert.True(Application.quitting);
    }
}
