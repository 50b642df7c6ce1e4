namespace Slotmachine.Logic.Models {
    using System;

    /// <summary>
    /// Raw paytable row. Rule is text that is parsed into a SymbolsRule.
    /// </summary>
    public class PaytableItemData {
        public PaytableItemData() {
        }

        /// <summary>
        /// General field.
        /// Type: 'string'.
        /// String must define only rule groups, divided by ','.
        /// For example: "5 = 1 lemon, 4 = 2 lemon, 3 = 3 lemon"
        /// 
        /// Rule for filling combinations of round:
        /// IF 5 of lemons in row of reelsRAND (3..5 reels, rand from TDKEY_5={3=70%, 4=20%, 5=10%}):
        /// THEN combination exist
        /// AND chance to choose this combination TDKEY_5 = 70%.
        /// ELSE next filling rule.
        /// 
        /// IF 4 of lemons in row of reelsRAND (from 3 to 5):
        /// THEN combination exist
        /// AND chance to choose this combination TDKEY_4 = 10%.
        /// ELSE next filling rule.
        /// 
        /// IF 3 of lemons in row of reelsRAND(from 3 to 5):
        /// THEN combination exist
        /// AND chance to choose this combination TDKEY_3 = 20%.
        /// ELSE combination not exist.
        /// 
        /// </summary>
        public string Rule { get; set; }

        /// <summary>
        /// Type: 'float'.
        /// Reward multiplier.
        /// </summary>
        public float BetMultiplier { get; set; }

        /// <summary>
        /// Type: 'integer'.
        /// > 0 - Free-spins count by this rule.
        /// 0 - Hasn't any free-spins.
        /// </summary>
        public byte FreeSpins { get; set; }

        /// <summary>
        /// Purpose field.
        /// Type: 'bool'.
        /// If TRUE - when this rule will be done, random digit value will be selected and after that sum of this value and FreeSpins value will be designated quantity of additional free-spins.
        /// If undefined / no value / FALSE - this rule applies to the standard logic.
        /// </summary>
        public bool Jackpot { get; set; }

        /// <summary>
        /// Purpose field.
        /// Type: 'bool'.
        /// If TRUE - when this rule will be done, bonus round «Wheel of Fortune» will be played.
        /// If undefined / no value / FALSE - this rule applies to the standard logic.
        /// </summary>
        public bool WheelOfFortune { get; set; }

        /// <summary>
        /// Purpose field.
        /// Type: 'bool'.
        /// If TRUE - game logic will use mechanic – as if 3 sevens on the reels and will lead to the bonus game «Mysterious digit».
        /// Mechanic: digit value replaced FreeSpin (add or multiply).
        /// If undefined / no value - skip this mechanic.
        /// </summary>
        public bool MysteriousFreeSpins { get; set; }

        /// <summary>
        /// Purpose field.
        /// Type: 'bool'.
        /// If TRUE - when this rule will be done, game will offer chance to double or nothing by press «Take deal».
        /// If undefined / no value / FALSE - this rule applies to the standard logic.
        /// </summary>
        public bool TakeDeal { get; set; }

        /// <summary>
        /// Purpose field.
        /// Type: 'bool'.
        /// If TRUE - game logic will use mechanic – as if 3 7s on the reels and will lead to the bonus game «Mysterious digit».
        /// Mechanic: digit value multiply sum of BetMultiplier and this value.
        /// If undefined / no value - skip this mechanic.
        /// </summary>
        public bool MysteriousFreeSpinsWithMultiplier { get; set; }
    }
}
