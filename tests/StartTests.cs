/*
 * Checks that booting starts in scene 0, stays there while the fade plays, then switches to Level1
 * with the manager object still alive.
 */
using _Project.Scripts;
using _Project.Scripts.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void BootForwardsToLevelOneWithTheFadeAndKeepsTheManagers()
    {
        Player.Boot();
        var managers = Singleton<PlayerController>.Instance;
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

        // At 0.4 s the 0.5 s fade-in has not finished; the later 1 s wait brings the total to 1.4
        // s.
        Player.Wait(0.4f);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex); // still fading in (0.5 s)
        Player.Wait(1f);

        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        // The captured controller must still exist after the scene change and be the one on the
        // SceneLoader singleton's object.
        Assert.True(managers && managers == Singleton<SceneLoader>.Instance.GetComponent<PlayerController>());
        Assert.NotNull(LightManager.Instance);
        Assert.Equal(0.25f, managers.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length); // FadeOut
    }
}
