/*
 * Level tests that drive play through Player command lines. Screen points map to world units at
 * 108 pixels each around the centre (960, 540), with y up, so "move 1068 648" puts the pointer at
 * (1, 1) and "move 420 864" at (-5, 3). The beetle starts each level at (-2, -1), and a level
 * starts paused until a click at the centre. Light switching, danger zones, windows and menus are
 * checked through the singletons and the beetle's target.
 */
using _Project.Scripts;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Xunit;
using static Game;

public class LevelTests
{
    /// <summary>
    /// Starts play, points at (6, 3) and clicks there; the test expects each run of these lines to
    /// move the beetle to the other level.
    /// </summary>
    static readonly string[] Escape = { "move 960 540", "click", "wait 1", "move 1608 864", "wait 3", "click", "wait 3" };

    [Fact]
    public void LanternStartsPlayOnlyWhenClickedThenFollowsThePointer()
    {
        Play("move 1100 540", "click", "esc", "wait 0.5");
        Assert.True(Controller.IsGamePaused);
        Assert.False(Controller.IsLanternActive);
        // A click away from the centre, at about (1.3, 0), is expected to leave the game paused
        // and the beetle at its start.
        Assert.Equal(new Vector2(-2, -1), BeetleAt);

        Do("move 960 540", "click", "move 1068 648", "wait 0.5");
        Assert.False(Controller.IsGamePaused);
        Assert.Equal(new Vector3(1, 1, 0), Player.Lantern.transform.position);
        Assert.NotEqual(new Vector2(-2, -1), BeetleAt);
    }

    [Fact]
    public void BeetleOrbitsTheBestLightDropsItWhenOffAndWandersWithNone()
    {
        Play("move 960 540", "click", "wait 1");
        Assert.Same(Player.Lantern.GetComponent<LightTarget>(), Target);
        Assert.InRange(Vector2.Distance(BeetleAt, Player.Lantern.transform.position), 0.5f, 2f);

        // A right click turns the lantern off, which is expected to drop it as the target at once.
        Do("right");
        Assert.Null(Target);
        // The click at (-5, 3) turns the lamp off too, so with no light left the beetle is
        // expected to wander.
        Do("move 420 864", "click");
        var before = BeetleAt;
        Do("wait 1");
        Assert.Null(Target);
        Assert.NotEqual(before, BeetleAt);
    }

    [Fact]
    public void ANewLightIsTakenOnlyInRangeAndAboveTheSwitchThreshold()
    {
        Play("move 960 540", "click", "wait 0.6");
        var lamp = Player.Lamp.GetComponent<LightTarget>();
        Player.Beetle.moveSpeed = 0;
        Player.Beetle.transform.position = new Vector3(0, -2, 0); // lantern scores 10 / 2.1
        Player.Lamp.transform.position = new Vector3(0, -3, 0);

        lamp.priority = 6; // 6 / 1.1 is below 1.2 times the lantern's score
        Do("wait 0.6");
        Assert.Same(Player.Lantern.GetComponent<LightTarget>(), Target);
        lamp.priority = 7;
        lamp.attractionRadius = 0.5f;
        // The lamp's 7 / 1.1 ≈ 6.36 beats 1.2 × 10 / 2.1 ≈ 5.71, yet at distance 1 it lies outside
        // a 0.5 radius and is not taken; a radius of 6 lets it win.
        Do("wait 0.6");
        Assert.Same(Player.Lantern.GetComponent<LightTarget>(), Target);
        lamp.attractionRadius = 6;
        Do("wait 0.6");
        Assert.Same(lamp, Target);
    }

    [Fact]
    public void AnOpenedWindowTakesTheBeetleToTheWindowsOwnScene()
    {
        Play(Escape);
        Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        Assert.True(Controller.IsGamePaused);
        Assert.False(Controller.IsLanternActive);

        Do(Escape);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DangerZoneStopsTheBeetleAndReloadsTheSceneAfterTheDelay()
    {
        // The pointer at (6, -3) leads the beetle into the danger zone; within 1.5 seconds it is
        // expected to be stopped in place.
        Play("move 960 540", "click", "wait 1", "move 1608 216", "wait 1.5");
        var beetle = Player.Beetle;
        Assert.False(beetle.canMove);
        var stopped = BeetleAt;
        Do("wait 0.5");
        Assert.Equal(stopped, BeetleAt);

        Do("wait 2");
        Assert.False(beetle);
        // Two seconds later the scene has reloaded: the old beetle is destroyed and a new one
        // stands paused at the start.
        Assert.Equal(new Vector2(-2, -1), BeetleAt);
        Assert.True(Controller.IsGamePaused);
    }

    [Fact]
    public void ClickOnTheLampFlipsItsLightAndParticles()
    {
        Play("move 420 864", "click");
        Assert.True(Player.Lamp.GetComponent<LightTarget>().isActive);

        // Before play starts, the click on the lamp leaves it active; once play runs, a click on
        // the lamp turns its light off and stops its particles.
        Do("move 960 540", "click", "move 420 864", "click");
        Assert.False(Player.Lamp.GetComponent<LightTarget>().isActive);
        Assert.False(Player.Lamp.GetComponentInChildren<Light2D>().enabled);
        Assert.False(Player.Lamp.GetComponentInChildren<ParticleSystem>().isPlaying);

        Do("click", "move 500 864", "click");
        Assert.True(Player.Lamp.GetComponent<LightTarget>().isActive);
        Assert.True(Player.Lamp.GetComponentInChildren<Light2D>().enabled);
        Assert.True(Player.Lamp.GetComponentInChildren<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void FlashlightSwitchFlipsBothLightsAndTheTargetWithASound()
    {
        Play("right");
        var light = Player.Lantern.GetComponent<Light2D>();
        var glow = Engine.Get<Light2D>(Player.Lantern.GetComponent<FlashLight>(), "childLight");
        Assert.True(light.enabled);

        Do("move 960 540", "click", "right");
        Assert.False(light.enabled);
        Assert.True(glow.enabled);
        Assert.False(Player.Lantern.GetComponent<LightTarget>().isActive);
        Assert.Equal(1, Singleton<AudioManager>.Instance.GetActiveSoundCount());

        // While paused, a right click is expected to leave the flashlight as it is.
        Do("esc", "right");
        Assert.False(light.enabled);
    }

    [Fact]
    public void EscapePausesAndResumesTheBeetleAndTheLamp()
    {
        Play("move 960 540", "click", "wait 0.5", "esc");
        var sparks = Player.Lamp.GetComponentInChildren<ParticleSystem>();
        var stopped = BeetleAt;
        Do("wait 0.5");
        Assert.True(Controller.IsGamePaused);
        Assert.Equal(stopped, BeetleAt);
        Assert.False(Player.Beetle.GetComponent<Animator>().enabled);
        // The pause is expected to freeze the beetle's position, disable its Animator and pause
        // the lamp's particles; a second escape undoes all three.
        Assert.True(sparks.isPaused);

        Do("esc", "wait 0.5");
        Assert.NotEqual(stopped, BeetleAt);
        Assert.True(Player.Beetle.GetComponent<Animator>().enabled);
        Assert.True(sparks.isPlaying);
    }

    [Fact]
    public void PauseMenuRestartsTheLevelOrTheGameAndQuits()
    {
        Play("move 960 540", "click", "move 420 864", "click", "restart-level", "wait 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.True(Player.Lamp.GetComponent<LightTarget>().isActive);
        // Restarting the level reloads build index 1 with the lamp active again and the game
        // paused.
        Assert.True(Controller.IsGamePaused);

        var level = Player.Beetle;
        Do("restart-game", "wait 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.False(level);

        Do("move 960 540", "click", "right", "quit");
        Assert.False(Engine.Running);
        // Quitting is expected to stop the engine and leave no sound playing, even though the
        // right click just before it played the switch sound.
        Assert.Equal(0, Singleton<AudioManager>.Instance.GetActiveSoundCount());
    }

    [Fact]
    public void SceneLoaderIgnoresASecondLoadWhileOneRuns()
    {
        Play();
        Singleton<SceneLoader>.Instance.LoadScene(2);
        Singleton<SceneLoader>.Instance.LoadScene(1);
        Player.Wait(1f);
        // The second call to LoadScene comes while the first load still runs and is expected to be
        // ignored, so build index 2 is the scene that ends up active.
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    }
}
