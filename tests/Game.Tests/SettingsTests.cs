using Assets.Scripts.Game;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J13: the settings SettingsPopup changes and saves, read back on the next start.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void J13_SoundAndNotificationSettings_AreSaved_AndRestoredOnTheNextStart()
        {
            GameHarness.NewDevice();
            Assert.Equal(1f, GameApp.Sounder.SoundSetting.SoundEffect);
            Assert.True(GameApp.NotificationSettings.NotificationData.IsHourlyBonus);

            // As its sound and notification toggles set them and its back button saves them.
            GameApp.Sounder.SoundSetting.BackgroundMusic = 0;
            GameApp.Sounder.SoundSetting.SoundEffect = 0;
            GameApp.NotificationSettings.NotificationData.IsHourlyBonus = false;
            GameHarness.Run(GameApp.NotificationSettings.Save());
            GameHarness.Run(GameApp.Sounder.Save());

            GameHarness.Restart();
            Assert.Equal(0f, GameApp.Sounder.SoundSetting.BackgroundMusic);
            Assert.Equal(0f, GameApp.Sounder.SoundSetting.SoundEffect);
            Assert.Equal(1f, GameApp.Sounder.SoundSetting.Voice);
            Assert.False(GameApp.NotificationSettings.NotificationData.IsHourlyBonus);
        }
    }
}
