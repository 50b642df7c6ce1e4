namespace Slotmachine.Logic.Models {
    using System;

    public class SymbolItemData {
        public SymbolItemData() {
        }

        /// <summary>
        /// General field.
        /// Type: 'string'.
        /// Symbol name.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// Purpose field.
        /// Type: 'tween'. 
        /// Values: 'bounce', 'bounce-scale', 'bounce-jump', 'bounce-jump-x2', 'bounce-jump-x2-scale', 'no-animation'.
        /// If undefined – none of animation will be played.
        /// </summary>
        public string TweenType { get; set; }

        /// <summary>
        /// Purpose field.
        /// Type: 'symbolAnimation'.
        /// If undefined – tween animation will be played.
        /// </summary>
        public string AnimationType { get; set; }

        /// <summary>
        /// General field.
        /// Type: 'symbolType'.
        /// Values: 'Base', 'Stack', 'TreasureChest', 'Vortex', 'Wheel', 'Replacer':
        ///     'Stack' type symbol will occupy entire reel, which will lead to 1x1 combinations with this symbol.
        ///     'TreasureChest' type symbol can lead to bonus round in slotmachine.
        ///     'Wheel' type symbol can unlock all reels in slotmachine.
        ///     'Vortex' type symbol can change current combination.
        ///     'Replacer' symbol can occupy entire reel.
        /// </summary>
        public string Type { get; set; }

        public float Multiplier { get; set; }

        // The larger the number, the later the symbol will appear in windows - with 1x2x3 rule, for example.
        public int HighPayout { get; set; }

        /// <summary>
        /// General field.
        /// If TRUE – symbol can't become replacer.
        /// </summary>
        public bool Unreplaceable { get; set; }

        public NudgeType NudgeType { get; set; }
    }
}
