/*
 * Tests for the AudioManager's pooled sounds and music, for the AudioLibrary's lookups, and for
 * two UI samples. Each test boots the game through Play, drives the real components by direct
 * calls or by Player command lines, and lets simulated time pass with Player.Wait. Private state
 * is read and written by field name through Engine.Get and Engine.Set, so renaming those fields
 * breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Project.Scripts;
using _Project.Scripts.Utils;
using UnityEngine;
using Xunit;
using static Game;
using AudioType = _Project.Scripts.AudioType;

public class AudioUiTests
{
    static AudioManager Audio => Singleton<AudioManager>.Instance;
    /// <summary>
    /// Lists the keys of AudioManager's private _activeSounds dictionary, which the tests treat as
    /// the sources currently in play.
    /// </summary>
    static List<AudioSource> Playing => Engine.Get<Dictionary<AudioSource, Coroutine>>(Audio, "_activeSounds").Keys.ToList();

    [Fact]
    public void SoundsPlayOnPooledSourcesAndGoBackWhenDone()
    {
        Play();
        Audio.PlaySound(AudioType.FlashLight, new Vector3(2, 3, 0), 1, 2f, 5f);
        var source = Playing.Single();
        // A 3D sound of clip index 1 on the FlashLight type is expected at volume 1, pitch 3 and
        // full spatial blend.
        Assert.Equal(("click-b", 1f, 3f, 1f), (source.clip.name, source.volume, source.pitch, source.spatialBlend));
        Assert.Equal(new Vector3(2, 3, 0), source.transform.position);

        Audio.PlayRandomSound2D(AudioType.FlashLight, 0.5f);
        Audio.PlaySound2D(AudioType.Music, 0);
        Audio.PlaySound(AudioType.FlashLight, Vector3.zero, 2);
        var flat = Playing.Single(s => s != source);
        Assert.Equal((0.5f, 0f), (flat.volume, flat.spatialBlend));
        // Of the three calls after the first sound, the test expects exactly one to add a source:
        // the flat 2D one at half volume.
        Assert.Equal(2, Audio.GetActiveSoundCount());

        Player.Wait(0.6f);
        Assert.False(Audio.IsSoundPlaying());
        // Once the 0.6 seconds have passed, the finished source is expected back in the pool,
        // reset and inactive: no clip, volume and pitch 1, spatial blend 0.
        Assert.Equal((null, 1f, 1f, 0f, false), (source.clip, source.volume, source.pitch, source.spatialBlend, source.gameObject.activeSelf));

        Audio.PlayRandomSound(AudioType.FlashLight, Vector3.zero);
        Audio.StopAllSounds();
        Player.Wait(0.1f);
        // After StopAllSounds the pooled source counts as destroyed through Object's bool
        // conversion, yet a new 2D sound still gets a playing source.
        Assert.False(source);
        Assert.Equal(0, Audio.GetActiveSoundCount());
        Audio.PlaySound2D(AudioType.FlashLight, 0);
        Assert.True(Playing.Single().isPlaying);
    }

    [Fact]
    public void MusicStartsCrossFadesStopsWithAFadeAndPauses()
    {
        Play();
        var music = Engine.Get<AudioSource>(Audio, "musicSource");
        Assert.Equal(("theme", 1f, true), (music.clip.name, music.volume, music.isPlaying));

        // Replacing the first music clip with a 30-second "night" clip makes it visible when the
        // cross-fade switches clips.
        Engine.Get<List<Audio>>(Audio.GetComponent<AudioLibrary>(), "musicsList")[0].Clips[0] = Player.Clip("night", 30f);
        Audio.PlayMusic(AudioType.Music, 0.4f);
        Player.Wait(0.5f);
        Assert.Equal("theme", music.clip.name);
        Assert.InRange(music.volume, 0.4f, 0.6f);
        Player.Wait(1.6f);
        // Half a second in, "theme" is still fading out; after 2.1 seconds in all, "night" plays
        // at the requested 0.4.
        Assert.Equal(("night", 0.4f), (music.clip.name, MathF.Round(music.volume, 3)));

        Audio.PauseMusic(true);
        Assert.False(music.isPlaying);
        Audio.PauseMusic(false);
        Assert.True(music.isPlaying);
        Audio.SetMusicVolume(2f);
        // A music volume of 2 is expected to be clamped to 1.
        Assert.Equal(1f, music.volume);

        Audio.StopMusic();
        Player.Wait(0.5f);
        Assert.InRange(music.volume, 0.4f, 0.6f);
        Player.Wait(0.6f);
        // The stop fades the volume over about a second, then leaves the source stopped with its
        // volume back at 1.
        Assert.Equal((false, 1f), (music.isPlaying, music.volume));

        Audio.PlayMusic(AudioType.Music, 0.7f, false);
        Audio.StopMusic();
        Player.Wait(0.5f);
        Audio.PlayMusic(AudioType.Music, 0.4f, false);
        Player.Wait(1f);
        // A stop issued right after a start without fade must not cancel the later play, which is
        // expected to run at 0.4.
        Assert.Equal((true, 0.4f), (music.isPlaying, music.volume));

        Audio.PlayMusic(AudioType.Music, 0.4f);
        Player.Wait(0.5f);
        Audio.StopMusic(false);
        Player.Wait(2.5f);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void LibrarySkipsMusicAmongSoundsKeepsTheFirstOfATypeAndGivesNoClipItCannot()
    {
        Play();
        var holder = new GameObject("Library");
        holder.SetActive(false);
        var library = holder.AddComponent<AudioLibrary>();
        AudioClip first = Player.Clip("first", 1f), second = Player.Clip("second", 1f);
        Engine.Set(library, "soundsList", new List<Audio>
            { Player.Asset(AudioType.Music, first), Player.Asset(AudioType.FlashLight, first), Player.Asset(AudioType.FlashLight, second), Player.Asset(AudioType.Unknown) });
        Engine.Set(library, "musicsList", new List<Audio> { Player.Asset(AudioType.Music, null), Player.Asset(AudioType.FlashLight, first) });
        holder.SetActive(true);

        // Music placed among sounds is expected to give null, the first FlashLight entry wins so
        // index 1 is empty, and a negative index, an Unknown type, a null music clip and a sound
        // type in the music list all give null.
        Assert.Null(library.GetRandomSound(AudioType.Music));
        Assert.Same(first, library.GetRandomSound(AudioType.FlashLight));
        Assert.Null(library.GetSound(AudioType.FlashLight, 1));
        Assert.Null(library.GetSound(AudioType.FlashLight, -1));
        Assert.Null(library.GetRandomSound(AudioType.Unknown));
        Assert.Null(library.GetRandomMusic(AudioType.Music));
        Assert.Null(library.GetRandomMusic(AudioType.FlashLight));
    }

    [Fact]
    public void VolumeSlidersSetTheMixerInDecibelsAndSaveAllThree()
    {
        Play("volume master 0.5", "volume music 0.1");
        Assert.True(Player.Mixer.GetFloat("masterVolume", out var master));
        // A slider value of 0.5 gives 20·log10(0.5) = -6.0206 dB and 0.1 gives -20 dB; the
        // untouched sound volume is saved as 20·log10(1) = 0, so the default of 1 is not returned.
        Assert.Equal(-6.0206f, master, 3);
        Assert.Equal(-6.0206f, PlayerPrefs.GetFloat("masterVolume"), 3);
        Assert.Equal(-20f, PlayerPrefs.GetFloat("musicVolume"), 3);
        Assert.Equal(0f, PlayerPrefs.GetFloat("soundVolume", 1f));
    }

    [Fact]
    public void DropdownSampleShowsBothSelectionsOrTheError()
    {
        Play("select 2 1", "show");
        // Choosing 2 and 1 shows both values, while -1 for the second dropdown shows the error
        // text instead.
        Assert.Equal("Selected values:\n2 - 1", Player.Text.text);
        Do("select 2 -1", "show");
        Assert.Equal("Error: Please make a selection", Player.Text.text);
    }
}
