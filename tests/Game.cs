/*
 * Helpers for the tests: Play boots, waits a second and hands each line to Player.Do, returning
 * what the last line showed, while the properties read the controller singleton, the beetle's
 * private currentTarget and its 2D position.
 */
using _Project.Scripts;
using _Project.Scripts.Utils;
using UnityEngine;

/// <summary>Plays the Player's commands from a fresh start in level 1.</summary>
static class Game
{
    public static string Play(params string[] lines)
    {
        Player.Boot();
        Player.Wait(1f);
        return Do(lines);
    }

    public static string Do(params string[] lines)
    {
        string shown = null;
        foreach (var line in lines) shown = Player.Do(line);
        return shown;
    }
    public static PlayerController Controller => Singleton<PlayerController>.Instance;
    public static LightTarget Target => Engine.Get<LightTarget>(Player.Beetle, "currentTarget");
    public static Vector2 BeetleAt => Player.Beetle.transform.position;
}
