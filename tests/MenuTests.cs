/*
 * Tests the intro screens, the ways to skip them, the menu's start and exit calls, the pause panel
 * and the stage panel. Each test boots from the start with Play and drives the game through Run
 * commands. It then checks which objects are active, the current scene, Time.timeScale or
 * Engine.quitCalled.
 */
using UnityEngine;
using Xunit;
using static Play;

public class MenuTests
{
    [Fact]
    public void IntroShowsTheScreensInTurnThenLoadsTheMenu()
    {
        Boot();
        Run("wait 6");
        Assert.False(Find("Screen1").activeSelf);
        // After six seconds the intro has moved from the first screen to the second.
        Assert.True(Find("Screen2").activeSelf);
        Run("wait 14");
        Assert.Equal("Menu", Scene);
        Boot();
        One<IntroScreepts>().autoSkip = true;
        // With autoSkip set, a press and release two seconds in reaches the menu within nine
        // seconds in all, where the plain run takes twenty.
        Run("wait 2", "down", "up", "wait 7");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void EscapeSkipsTheIntro()
    {
        Boot();
        Run("key Escape");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void IntroWithoutScreensLogsAnErrorAndLoadsTheMenu()
    {
        Boot();
        // The list is emptied before any frame runs, so the intro starts with no screens.
        One<IntroScreepts>().introScreens.Clear();
        Run("wait 0.02");
        Assert.Contains("Error: No intro screens assigned!", Output);
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void IntroPublicCallsSkipAndAnimate()
    {
        Boot();
        Run("wait 0.5", "call IntroScreepts.AnimateScreenElements Screen1", "wait 0.02");
        // Shortly after the call, the logo sits raised above its place, and a second later it has
        // settled back to zero.
        Assert.True(Find("Logo1").transform.localPosition.y > 50);
        Run("wait 1");
        Assert.Equal(0, Find("Logo1").transform.localPosition.y);
        Run("call IntroScreepts.SkipToNext", "wait 2.5");
        Assert.True(Find("Screen2").activeSelf);
        Assert.False(Find("Screen1").activeSelf);
        Run("call IntroScreepts.SkipAll", "wait 0.02");
        Assert.Equal("Menu", Scene);
    }

    [Fact]
    public void MenuStartsTheGameAndExits()
    {
        Boot();
        // "show" prints each object with its position and text, and the score line is expected to
        // read 1 мм.
        Run("key Escape", "call Menu.StartGame", "wait 1", "show");
        Assert.Contains("ScoreText (0.00, 0.00, 0.00) \"1 мм\"", Output);
        Boot();
        Run("key Escape", "call Menu.ExitGame");
        Assert.True(Engine.quitCalled);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        Game(enemies: true);
        Run("wait 0.5", "key Escape");
        Transform enemy = All<EnemyAIComp>()[0].transform;
        Vector3 paused = enemy.position;
        Run("wait 1");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Find("PausePanel").activeSelf);
        // With timeScale at zero, the enemy has not moved during the second of waiting.
        Assert.Equal(paused, enemy.position);
        Run("key Escape", "wait 0.5");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Find("PausePanel").activeSelf);
        Assert.NotEqual(paused, enemy.position);
    }

    [Fact]
    public void PauseButtonsResumeLoadTheMenuAndQuit()
    {
        Game();
        Run("key Escape", "call PauseGame.GoGame");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Find("PausePanel").activeSelf);
        Run("key Escape", "call PauseGame.GoMenu", "wait 0.02");
        // Going to the menu from the pause panel also puts timeScale back to 1.
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("Menu", Scene);
        Game();
        Run("call PauseGame.ExitGame");
        Assert.True(Engine.quitCalled);
    }

    [Fact]
    public void StagePanelToggles()
    {
        Game();
        Run("call ActiveGen.OnActive");
        Assert.True(Find("StagePanel").activeSelf);
        // A second call hides the panel the first one showed.
        Run("call ActiveGen.OnActive");
        Assert.False(Find("StagePanel").activeSelf);
    }
}
