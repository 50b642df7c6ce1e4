/*
 * Volume levels as floats for background music, sound effects and voice.
 */
namespace Assets.Scripts.Game.Models {
    public class SoundSettingData {
        public SoundSettingData() {
        }

        public float BackgroundMusic { get; set; }
        public float SoundEffect { get; set; }
        public float Voice { get; set; }
    }
}
