/*
 * Builds a device folder beside a Resources folder that holds one sound file, plus the scene's
 * sound objects. It then checks how SoundManger turns a key's asset path into a Resources path and
 * plays the lobby music. It also drives a named AudioGlobalManager channel through scheduled,
 * playing, paused, resumed and stopped states, stepping FrameLoop to let time pass.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.UI.Sound;
using TalreBex.AssetsManagment;
using UnityEngine;
using Xunit;
using AudioType = TalreBex.AssetsManagment.AudioType;

namespace Game.Tests
{
    /// <summary>
    /// J21: sounds found by their key, and the named channels that play them.
    /// </summary>
    public class AudioTests
    {
        [Fact]
        public void J21_ASoundIsFoundByItsKey_AndItsChannelPlaysPausesAndStops()
        {
            // A device whose Resources folder holds one sound, and the scene's sound objects.
            var folder = LoopbackServer.NewTempFolder();
            FrameLoop.Reset(Path.Combine(folder, "device"));
            Directory.CreateDirectory(Path.Combine(folder, "Resources", "Sounds"));
            // The file holds one byte, which is enough for it to be found.
            File.WriteAllBytes(Path.Combine(folder, "Resources", "Sounds", "LobbyBackground.mp3"), new byte[1]);
            var host = GameHarness.SoundHost();
            var settings = new SoundSettings();
            settings.Get(SoundKeys.Lobby_LobbyBackground).Path = "Assets/Resources/Sounds/LobbyBackground.mp3";
            new GameObject("SoundManger").AddComponent<SoundManger>().SoundSettings = settings;

            // The key's path "Assets/Resources/Sounds/LobbyBackground.mp3" loses its
            // "Assets/Resources/" prefix and its extension, leaving the Resources key
            // "Sounds/LobbyBackground".
            Assert.Equal("Sounds/LobbyBackground", SoundManger.Instance.GetPath(SoundKeys.Lobby_LobbyBackground));
            // A key whose settings hold no path gives null.
            Assert.Null(SoundManger.Instance.GetPath(SoundKeys.Lobby_ChangeAnimation));
            SoundManger.Instance.PlayLobbyBackgroundMusic();
            // Single also asserts that exactly one source is playing.
            var music = host.GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying);
            Assert.Equal("LobbyBackground", music.clip.name);
            SoundManger.Instance.StopLobbyBackgroundMusic();
            Assert.False(music.isPlaying);

            var clip = AudioGlobalManager.Instance.Audio.GetAudioClip("Sounds/LobbyBackground");
            var channel = AudioGlobalManager.GetAudioInstance("slotmachine.ambience");
            channel.Play(clip, AudioType.Background, 0.5f, true, 0.0f, 0.4f);
            // Right after Play, the channel is only scheduled; it is playing after 0.6 seconds of
            // frames.
            Assert.Equal(AudioInstanceState.Scheduled, channel.AudioInstanceState);
            FrameLoop.RunFor(0.6f);
            Assert.Equal(AudioInstanceState.Playing, channel.AudioInstanceState);
            var source = host.GetComponentsInChildren<AudioSource>().Single(s => s.clip == clip);
            Assert.True(source.isPlaying);
            channel.Volume = 0.5f;
            // The source's volume of 0.2 is the channel's 0.5 times the 0.4 passed to Play,
            // compared to three decimal places.
            Assert.Equal(0.2f, source.volume, 3);

            channel.Pause();
            // A full second of frames while paused must not restart the channel.
            FrameLoop.RunFor(1);
            Assert.Equal(AudioInstanceState.Paused, channel.AudioInstanceState);
            Assert.False(source.isPlaying);
            channel.Resume();
            Assert.True(source.isPlaying);

            channel.Stop();
            Assert.Equal(AudioInstanceState.Stopped, channel.AudioInstanceState);
            // Stopping the channel also clears the clip from its source.
            Assert.Null(source.clip);
        }
    }
}
