/*
 * Defines sound keys as string constants, each shaped "Group.Name", grouped by prefix: general,
 * lobby, chat, bingo, popup, booster, result panel, collection, box, numbered voice lines, slot
 * and pawn shop. The class has no state and no methods. It only gathers the strings so callers
 * name a constant instead of retyping the text. Because these are const fields, C# copies each
 * value into the calling code at compile time. A changed value therefore reaches other assemblies
 * only once they are rebuilt.
 */
namespace Assets.Scripts.UI.Sound
{
    public static class SoundKeys
    {
        /// <summary>
        /// The constant names here put the group, an underscore, then the part after the dot, so
        /// General_LevelUp holds "General.LevelUp"; nine of the ten General keys keep this pattern.
        /// </summary>
        public const string General_LevelUp = "General.LevelUp";
        public const string General_UnlockContent = "General.UnlockContent";
        public const string General_SplashScreen = "General.SplashScreen";
        public const string General_BuyPanelTabClick = "General.BuyPanelTabClick";
        public const string General_PurchaseSuccees = "General.PurchaseSuccees";
        public const string General_PurchaseFailed = "General.PurchaseFailed";
        public const string General_CoinsAddedToBalance = "General.CoinsAddedToBalance";
        public const string General_BingoCreditsAddedToBalance = "General.BingoCreditsAddedToBalance";
        public const string General_BoostersAddedToBalance = "General.BoostersAddedToBalance";
        /// <summary>
        /// This name keeps an underscore inside the key part that the value drops: the text is
        /// "General.AchievementUnlocked", so a text search for "Achievement_Unlocked" finds only
        /// the constant, never the key.
        /// </summary>
        public const string General_Achievement_Unlocked = "General.AchievementUnlocked";

        /// <summary>
        /// Lobby keys follow the Group_Name to "Group.Name" pattern; opening, closing and toggling
        /// the settings menu are three separate strings.
        /// </summary>
        public const string Lobby_LobbyBackground = "Lobby.LobbyBackground";
        public const string Lobby_SettingMenuOpen = "Lobby.SettingMenuOpen";
        public const string Lobby_SettingMenuClose = "Lobby.SettingMenuClose";
        public const string Lobby_SettingMenuToggle = "Lobby.SettingMenuToggle";
        public const string Lobby_ChangeAnimation = "Lobby.ChangeAnimation";


        /// <summary>
        /// Three Chat keys, all in the same Group_Name to "Group.Name" form.
        /// </summary>
        public const string Chat_SelectChat = "Chat.SelectChat";
        public const string Chat_OpenChat = "Chat.OpenChat";
        public const string Chat_OtherUserChat = "Chat.OtherUserChat";

        /// <summary>
        /// Eight Bingo keys, from card selection to round over; for example Bingo_Daub holds
        /// "Bingo.Daub".
        /// </summary>
        public const string Bingo_SelectCardsScreenAppear = "Bingo.SelectCardsScreenAppear";
        public const string Bingo_SelectCard = "Bingo.SelectCard";
        public const string Bingo_StartRoundExperience = "Bingo.StartRoundExperience";
        public const string Bingo_SwitchCard = "Bingo.SwitchCard";
        public const string Bingo_Daub = "Bingo.Daub";
        public const string Bingo_BadBingo = "Bingo.BadBingo";
        public const string Bingo_BingoWin = "Bingo.BingoWin";
        public const string Bingo_RoundOver = "Bingo.RoundOver";

        /// <summary>
        /// The group before the dot is "BingoPopup", not "Bingo", so splitting a key at the dot
        /// puts these apart from the Bingo keys above.
        /// </summary>
        public const string BingoPopup_PopupClosed = "BingoPopup.PopupClosed";
        public const string BingoPopup_PopupOpen = "BingoPopup.PopupOpen";

        /// <summary>
        /// The three meter-filling keys differ only in the final digit, so "Booster.MeterFilling" +
        /// n gives a key here for n = 1, 2 or 3; n = 4 gives a string that no constant holds.
        /// </summary>
        public const string Booster_MeterFilling1 = "Booster.MeterFilling1";
        public const string Booster_MeterFilling2 = "Booster.MeterFilling2";
        public const string Booster_MeterFilling3 = "Booster.MeterFilling3";
        public const string Booster_ReadyToUse = "Booster.ReadyToUse";
        /// <summary>
        /// Six "Placed" keys follow, one each for free spot, double free spot, instant bingo,
        /// coins, golden bag and bingo credits.
        /// </summary>
        public const string Booster_FreeSpotPlaced = "Booster.FreeSpotPlaced";
        public const string Booster_DoubleFreeSpotPlaced = "Booster.DoubleFreeSpotPlaced";
        public const string Booster_InstantBingoPlaced = "Booster.InstantBingoPlaced";
        public const string Booster_CoinsPlaced = "Booster.CoinsPlaced";
        public const string Booster_GoldenBagPlaced = "Booster.GoldenBagPlaced";
        public const string Booster_BingoCreditsPlaced = "Booster.BingoCreditsPlaced";
        public const string Booster_DoubleXPUsed = "Booster.DoubleXPUsed";
        public const string Booster_CoinsUsed = "Booster.CoinsUsed";
        /// <summary>
        /// A second coins-used key; "Booster.CoinsUsed2" is not equal to "Booster.CoinsUsed", so
        /// the two never match each other in a string comparison.
        /// </summary>
        public const string Booster_CoinsUsed2 = "Booster.CoinsUsed2";
        public const string Booster_AntiCooldownUsed = "Booster.AntiCooldownUsed";
        public const string Booster_CollectionUsed = "Booster.CollectionUsed";
        public const string Booster_BoosterWonFromGoldenBag = "Booster.BoosterWonFromGoldenBag";
        public const string Booster_XbonusSpotUsed = "Booster.XPbonusSpotUsed";

        /// <summary>
        /// The two numbered open keys, "ResultPanel.1Open" and "ResultPanel.2Open", differ only in
        /// the digit right after the dot.
        /// </summary>
        public const string ResultPanel_1Open = "ResultPanel.1Open";
        public const string ResultPanel_2Open = "ResultPanel.2Open";
        public const string ResultPanel_BingoCreditsAdded = "ResultPanel.BingoCreditsAdded";
        public const string ResultPanel_BosterAdded = "ResultPanel.BosterAdded";
        public const string ResultPanel_CoinsAdded = "ResultPanel.CoinsAdded";
        public const string ResultPanel_WoodenPanelTransition = "ResultPanel.WoodenPanelTransition";
        public const string ResultPanel_XpAdded = "ResultPanel.XpAdded";
        public const string ResultPanel_CollectionsAdded = "ResultPanel.CollectionsAdded";
        public const string ResultPanel_CollectionsPanelAppear = "ResultPanel.CollectionsPanelAppear";


        public const string Collection_CompletedPopupAppear = "Collection.CompletedPopupAppear";
        public const string Collection_ClickOnItem = "Collection.ClickOnItem";

        /// <summary>
        /// There is one Appear key per box tier, in the order wooden, bronze, silver, golden,
        /// rainbow. Nothing here ties a tier to a number, so choosing a key by tier needs a mapping
        /// elsewhere.
        /// </summary>
        public const string Box_WoodenBoxAppear = "Box.WoodenBoxAppear";
        public const string Box_BronzeBoxAppear = "Box.BronzeBoxAppear";
        public const string Box_SilverBoxAppear = "Box.SilverBoxAppear";
        public const string Box_GoldenBoxAppear = "Box.GoldenBoxAppear";
        public const string Box_RainbowBoxAppear = "Box.RainbowBoxAppear";
        /// <summary>
        /// These remaining Box keys carry no tier in their text: waiting to open, open, collect
        /// rewards and collection won.
        /// </summary>
        public const string Box_BoxWaitingToOpen = "Box.BoxWaitingToOpen";
        public const string Box_BoxOpen = "Box.BoxOpen";
        public const string Box_CollectBoxRewards = "Box.CollectBoxRewards";
        public const string Box_CollectionFromBoxWon = "Box.CollectionFromBoxWon";

        // Voice
        public const string BingoLeft_1 = "BingoLeft.1";
        public const string BingoLeft_2 = "BingoLeft.2";
        public const string BingoLeft_3 = "BingoLeft.3";
        public const string BingoLeft_4 = "BingoLeft.4";
        public const string BingoLeft_5 = "BingoLeft.5";
        public const string BingoLeft_6 = "BingoLeft.6";
        public const string BingoLeft_7 = "BingoLeft.7";
        public const string BingoLeft_8 = "BingoLeft.8";
        public const string BingoLeft_9 = "BingoLeft.9";
        public const string BingoLeft_10 = "BingoLeft.10";
        public const string BingoLeft_11 = "BingoLeft.11";
        public const string BingoLeft_12 = "BingoLeft.12";
        public const string BingoLeft_13 = "BingoLeft.13";
        public const string BingoLeft_14 = "BingoLeft.14";
        /// <summary>
        /// The BingoLeft run covers 1 to 15, each "BingoLeft." plus the number, so n = 7 gives
        /// "BingoLeft.7" and equals BingoLeft_7. For n = 0 or 16 the built string matches no
        /// constant.
        /// </summary>
        public const string BingoLeft_15 = "BingoLeft.15";

        /// <summary>
        /// CalledBalls keys cover every number from 1 to 75 without a gap. The number is plain
        /// decimal with no leading zero, so "CalledBalls." + 5 gives "CalledBalls.5", which equals
        /// CalledBalls_5, while "CalledBalls.05" matches nothing.
        /// </summary>
        public const string CalledBalls_1 = "CalledBalls.1";
        public const string CalledBalls_2 = "CalledBalls.2";
        public const string CalledBalls_3 = "CalledBalls.3";
        public const string CalledBalls_4 = "CalledBalls.4";
        public const string CalledBalls_5 = "CalledBalls.5";
        public const string CalledBalls_6 = "CalledBalls.6";
        public const string CalledBalls_7 = "CalledBalls.7";
        public const string CalledBalls_8 = "CalledBalls.8";
        public const string CalledBalls_9 = "CalledBalls.9";
        public const string CalledBalls_10 = "CalledBalls.10";
        public const string CalledBalls_11 = "CalledBalls.11";
        public const string CalledBalls_12 = "CalledBalls.12";
        public const string CalledBalls_13 = "CalledBalls.13";
        public const string CalledBalls_14 = "CalledBalls.14";
        public const string CalledBalls_15 = "CalledBalls.15";
        public const string CalledBalls_16 = "CalledBalls.16";
        public const string CalledBalls_17 = "CalledBalls.17";
        public const string CalledBalls_18 = "CalledBalls.18";
        public const string CalledBalls_19 = "CalledBalls.19";
        public const string CalledBalls_20 = "CalledBalls.20";
        public const string CalledBalls_21 = "CalledBalls.21";
        public const string CalledBalls_22 = "CalledBalls.22";
        public const string CalledBalls_23 = "CalledBalls.23";
        public const string CalledBalls_24 = "CalledBalls.24";
        public const string CalledBalls_25 = "CalledBalls.25";
        public const string CalledBalls_26 = "CalledBalls.26";
        public const string CalledBalls_27 = "CalledBalls.27";
        public const string CalledBalls_28 = "CalledBalls.28";
        public const string CalledBalls_29 = "CalledBalls.29";
        public const string CalledBalls_30 = "CalledBalls.30";
        public const string CalledBalls_31 = "CalledBalls.31";
        public const string CalledBalls_32 = "CalledBalls.32";
        public const string CalledBalls_33 = "CalledBalls.33";
        public const string CalledBalls_34 = "CalledBalls.34";
        public const string CalledBalls_35 = "CalledBalls.35";
        public const string CalledBalls_36 = "CalledBalls.36";
        public const string CalledBalls_37 = "CalledBalls.37";
        public const string CalledBalls_38 = "CalledBalls.38";
        public const string CalledBalls_39 = "CalledBalls.39";
        public const string CalledBalls_40 = "CalledBalls.40";
        public const string CalledBalls_41 = "CalledBalls.41";
        public const string CalledBalls_42 = "CalledBalls.42";
        public const string CalledBalls_43 = "CalledBalls.43";
        public const string CalledBalls_44 = "CalledBalls.44";
        public const string CalledBalls_45 = "CalledBalls.45";
        public const string CalledBalls_46 = "CalledBalls.46";
        public const string CalledBalls_47 = "CalledBalls.47";
        public const string CalledBalls_48 = "CalledBalls.48";
        public const string CalledBalls_49 = "CalledBalls.49";
        public const string CalledBalls_50 = "CalledBalls.50";
        public const string CalledBalls_51 = "CalledBalls.51";
        public const string CalledBalls_52 = "CalledBalls.52";
        public const string CalledBalls_53 = "CalledBalls.53";
        public const string CalledBalls_54 = "CalledBalls.54";
        public const string CalledBalls_55 = "CalledBalls.55";
        public const string CalledBalls_56 = "CalledBalls.56";
        public const string CalledBalls_57 = "CalledBalls.57";
        public const string CalledBalls_58 = "CalledBalls.58";
        public const string CalledBalls_59 = "CalledBalls.59";
        public const string CalledBalls_60 = "CalledBalls.60";
        public const string CalledBalls_61 = "CalledBalls.61";
        public const string CalledBalls_62 = "CalledBalls.62";
        public const string CalledBalls_63 = "CalledBalls.63";
        public const string CalledBalls_64 = "CalledBalls.64";
        public const string CalledBalls_65 = "CalledBalls.65";
        public const string CalledBalls_66 = "CalledBalls.66";
        public const string CalledBalls_67 = "CalledBalls.67";
        public const string CalledBalls_68 = "CalledBalls.68";
        public const string CalledBalls_69 = "CalledBalls.69";
        public const string CalledBalls_70 = "CalledBalls.70";
        public const string CalledBalls_71 = "CalledBalls.71";
        public const string CalledBalls_72 = "CalledBalls.72";
        public const string CalledBalls_73 = "CalledBalls.73";
        public const string CalledBalls_74 = "CalledBalls.74";
        /// <summary>
        /// This is the last numbered key; a built "CalledBalls.76" or higher has no constant here.
        /// </summary>
        public const string CalledBalls_75 = "CalledBalls.75";

        // SLOT
        public const string Slot_JackpotWin = "Slot.JackpotWin";
        /// <summary>
        /// Slot names add underscores inside the key part that the values leave out; for example
        /// Slot_Jackpot_WinOther holds "Slot.JackpotWinOther".
        /// </summary>
        public const string Slot_Jackpot_WinOther = "Slot.JackpotWinOther"; 
        public const string Slot_FreeSpin = "Slot.FreeSpin";
        /// <summary>
        /// The name ends in _Sound, but the value is only "Slot.ExpandingWild".
        /// </summary>
        public const string Slot_Expanding_Wild_Sound = "Slot.ExpandingWild";
        /// <summary>
        /// The three GoAgain keys share "Slot.GoAgain" and end in Appear, Yes and No.
        /// </summary>
        public const string Slot_Go_Again_Appear = "Slot.GoAgainAppear";
        public const string Slot_Go_Again_Yes = "Slot.GoAgainYes";
        public const string Slot_Go_Again_No = "Slot.GoAgainNo";
        public const string Slot_Stuck_Wild = "Slot.StuckWild";

        // Pawn Shop 
        public const string PawnShopCollectSnd = "PawnShop.CollectSnd";
        /// <summary>
        /// PawnShop names join the group and key with no underscore, yet the values still put a dot
        /// after "PawnShop". Seven of the ten keys end in Snd in both name and value.
        /// </summary>
        public const string PawnShopEnterSnd = "PawnShop.EnterSnd";
        public const string PawnShopReveatalreBexSnd = "PawnShop.ReveatalreBexSnd";
        public const string PawnShopRevealNewCollectionSnd = "PawnShop.RevealNewCollectionSnd";
        public const string PawnShopRevealRareSnd = "PawnShop.RevealRareSnd";
        public const string PawnShopRevealUniqueSnd = "PawnShop.RevealUniqueSnd";
        public const string PawnShopShuffleLoop = "PawnShop.ShuffleLoop";
        public const string PawnShopShuffleStart = "PawnShop.ShuffleStart";
        public const string PawnShopTapToRevealSnd = "PawnShop.TapToRevealSnd";
        public const string PawnShopRerollSound = "PawnShop.RerollSound";
    }
}
