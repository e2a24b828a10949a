/*
 * Tests steering the mop's head, how the body chain follows it, food pickups, the score text and
 * level-up. Each test starts a game through Play and either drags the head with pointer commands
 * or uses Feed to drop food on the head. It then reads the positions, the score, the segments and
 * the printed sounds.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Play;

public class MopTests
{
    [Fact]
    public void DraggingTheHeadMovesAndTurnsItAndTheChainFollows()
    {
        Game();
        // A press at 400 300 grabs the head at the origin, and moving the pointer to 700 300 drags
        // it to the right.
        Run("wait 0.5", "mouse 400 300", "down", "mouse 700 300", "wait 0.5");
        Transform head = One<MopController>().transform;
        Assert.False(Find("Help").activeSelf);
        Assert.True(head.position.x > 2);
        // The head's up vector points almost straight along +x, toward the pointer.
        Assert.True(head.up.x > 0.9f);
        Assert.True(Find("BodySegment_1").transform.position.x < head.position.x);
        Assert.True(Find("Tail").transform.position.x < Find("BodySegment_3").transform.position.x);
        Run("up");
        Vector3 stopped = head.position;
        Run("wait 0.5");
        // After the release, the head stays where it stopped.
        Assert.Equal(stopped, head.position);
    }

    [Fact]
    public void OnlyAPressNearTheChainGrabsIt()
    {
        Game();
        // A press 100 pixels below the grab point misses, so the help stays shown and the head
        // stays at the origin.
        Run("wait 0.5", "mouse 400 400", "down", "mouse 700 300", "wait 0.5", "up");
        Assert.True(Find("Help").activeSelf);
        Assert.Equal(Vector3.zero, One<MopController>().transform.position);
        // 24 pixels above the grab point is still close enough to take hold.
        Run("mouse 400 276", "down", "mouse 700 300", "wait 0.5");
        Assert.False(Find("Help").activeSelf);
        Assert.True(One<MopController>().transform.position.x > 2);
    }

    [Fact]
    public void SteeringOntoFoodAddsAMillimetreAndPlaysTheCoinSound()
    {
        Game();
        Run("wait 1.6", "mouse 400 300", "down");
        GameObject food = One<FoodItem>().gameObject;
        MopController mop = One<MopController>();
        // Each step aims the pointer at the food's screen point, for up to 300 steps of 0.02
        // seconds, until the score leaves 1.
        for (int i = 0; i < 300 && mop.totalMillimeters == 1; i++)
        {
            Vector3 pointer = Camera.main.WorldToScreenPoint(food.transform.position);
            Engine.SetPointer(pointer.x, pointer.y);
            Run("wait 0.02");
        }
        Assert.Equal("2 мм", mop.scoreText.text);
        Assert.Contains("CoinSound: sound plays", Output);
    }

    [Theory]
    [InlineData(8, "9 мм")]
    [InlineData(44, "4 см 5 мм")]
    [InlineData(1233, "1 м 23 см 4 мм")]
    public void TheScoreTextShowsMillimetresCentimetresAndMetres(int before, string text)
    {
        Game();
        Run("wait 0.1");
        One<MopController>().totalMillimeters = before;
        Feed();
        Assert.Equal(text, One<MopController>().scoreText.text);
    }

    [Fact]
    public void TheTenthMillimetreAddsASegmentBeforeTheTail()
    {
        Game();
        Run("wait 0.5");
        One<MopController>().totalMillimeters = 9;
        Feed();
        Run("wait 1");
        // Nine plus one makes ten, and ten brings a fourth segment.
        Assert.Equal(4, Engine.objects.Count(go => go.CompareTag("SnakeSegment")));
        Assert.Equal(-1.2f, Find("BodySegment_4").transform.position.y, 2);
        // The new segment takes y -1.2 and the tail moves to -1.5, 0.3 further back.
        Assert.Equal(-1.5f, Find("Tail").transform.position.y, 2);
    }

    [Fact]
    public void LevelUpWaitsFor101ThenUnlocksStageTwoOnceAndPickupsGrowTheHead()
    {
        Game();
        Run("wait 0.1");
        MopController mop = One<MopController>();
        mop.totalMillimeters = 100;
        Run("call MopController.LevelUP");
        Assert.Equal(1, mop.level);
        Assert.False(Find("Level2Evo").activeSelf);
        mop.totalMillimeters = 101;
        // At 100 the level stays 1. At 101 it rises to 2, and calling again neither raises it
        // further nor plays the sound a second time.
        Run("call MopController.LevelUP", "call MopController.LevelUP");
        Assert.Equal(2, mop.level);
        Assert.True(Find("Level2Evo").activeSelf);
        Assert.Equal("Активно", mop.textLVL2.text);
        Assert.Single(Regex.Matches(Output, "LevelUpSound: sound plays"));
        Feed();
        // A pickup at level 2 grows the head's scale from 1 to 1.02.
        Assert.Equal(1.02f, mop.transform.localScale.x, 3);
    }

    [Fact]
    public void APickupShakesTheScoreTextAndPutsItBack()
    {
        Game();
        Run("wait 0.1");
        Transform text = One<ShakeTextEffect>().transform;
        Feed();
        Assert.NotEqual(Vector3.zero, text.localPosition);
        Run("wait 0.5");
        // Half a second after the pickup, the score text is back at its resting place.
        Assert.Equal(Vector3.zero, text.localPosition);
    }
}
