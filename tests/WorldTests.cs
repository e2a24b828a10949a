/*
 * Tests the world around the mop: where food appears, the food cap and pool, the food's despawn
 * rules, the camera's follow and zoom, and the arrow toward Gena. Each test starts a game through
 * Play, runs time and checks positions, counts and which objects are enabled.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class WorldTests
{
    [Fact]
    public void FoodAppearsAheadOfTheHead()
    {
        Game();
        Run("wait 1.6");
        Vector3 offset = One<FoodItem>().transform.position - One<MopController>().transform.position;
        Assert.InRange(offset.magnitude, 3, 10);
        // cos 45° is about 0.7071, so the food lies within 45° of +y. That is the head's up
        // direction at the start, with no rotation. The 1e-4 absorbs rounding.
        Assert.True(offset.y / offset.magnitude > Mathf.Cos(45 * Mathf.Deg2Rad) - 1e-4f);
    }

    [Fact]
    public void FoodStopsAtFifteenAndThePoolGrowsWhenAllAreInUse()
    {
        Game();
        FoodSpawner spawner = One<FoodSpawner>();
        spawner.spawnInterval = 0.02f;
        Run("wait 1");
        Assert.Equal(15, All<FoodItem>().Length);
        spawner.maxFoodCount = 16;
        Run("wait 0.1");
        Assert.Equal(16, All<FoodItem>().Length);
        // Every food object, pooled or live, sits under the spawner's transform, so sixteen
        // children show the pool grew by one.
        Assert.Equal(16, spawner.transform.Cast<Transform>().Count());
    }

    [Fact]
    public void FoodGoesBackBeyondTwentyUnitsOrAfterThirtySeconds()
    {
        Game();
        FoodSpawner spawner = One<FoodSpawner>();
        spawner.spawnInterval = 0.02f;
        Run("wait 0.1");
        spawner.spawnInterval = 1000;
        FoodItem[] food = All<FoodItem>();
        // Twenty-one units is past the twenty-unit limit in the test's name.
        food[0].transform.position = new Vector3(21, 0, 0);
        Run("wait 0.02");
        Assert.False(food[0].gameObject.activeSelf);
        Assert.True(food[1].gameObject.activeSelf);
        Run("wait 30");
        // Thirty more seconds outlives every remaining food item.
        Assert.Empty(All<FoodItem>());
    }

    [Fact]
    public void TheCameraFollowsTheHeadAndZoomsInWithSpeed()
    {
        Game();
        Run("wait 0.1", "mouse 400 300", "down", "mouse 700 300", "wait 1");
        Vector3 head = One<MopController>().transform.position;
        // The camera lags up to 2.5 units behind the moving head on x.
        Assert.InRange(Camera.main.transform.position.x, head.x - 2.5f, head.x);
        Assert.Equal(-10, Camera.main.transform.position.z);
        // A size below 5 shows the camera has zoomed in while the head moves.
        Assert.True(Camera.main.orthographicSize < 5);
    }

    [Fact]
    public void TheArrowPointsToGenaOnlyWhileGenaIsOffScreen()
    {
        Game();
        Run("wait 0.1");
        Image arrow = Find("GenaArrow").GetComponent<Image>();
        Assert.True(arrow.enabled);
        // While Gena is off screen, the arrow sits at screen point 650 300.
        Assert.Equal(650, arrow.transform.position.x, 0);
        Assert.Equal(300, arrow.transform.position.y, 0);
        // Two units from the origin puts Gena on screen, so the arrow is hidden.
        Find("Gena").transform.position = new Vector3(2, 0, 0);
        Run("wait 0.1");
        Assert.False(arrow.enabled);
    }
}
