/*
 * Turns promotion configurations, fetched through a delegate from the owner, into game-facing
 * values. Every lookup calls the delegate again, so changes in the underlying list show up at
 * once. GetConfigByType picks the first entry of a type, and GetConfigIfAvailable filters it by
 * IsActive and the player's level. The public getters turn an unavailable promotion into a neutral
 * default.
 */
using System;

using TalreBex.Helpers;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;

namespace Assets.Scripts.Game {
  /// <summary>
  /// This class gets promotion configurations,
  /// validates that a promotion is really available (IsActive and level)
  /// and returns it if it is available.
  /// </summary>
  public class PromotionsController {

    /// <summary>
    /// Invoked up to three times per GetConfigByType call. A null or empty result means no
    /// promotion is found.
    /// </summary>
    readonly Func<List<PromotionConfigType>> promoFunc;
    public PromotionsController (Func<List<PromotionConfigType>> promoFunc) {
      this.promoFunc = promoFunc;
    }

    public const string BoostXP = "boostXP";

    public const string RapidCooldown = "rapidCooldown";
    public const string CardsOnSale = "cardsOnSale";
    public const string AllCardsAvailable = "allCardsAvailable";
    public const string IncreasedTreasureChestsPayout = "increasedTreasureChestsPayout";

    /// <summary>
    /// Returns the promotion's Multiplier, or 1 when the boostXP promotion is missing, inactive or
    /// above the player's level.
    /// </summary>
    public int GetPromoIncreasedXPMultiplier () {
      int multiplier = 1;
      PromotionConfigType increaseXPOnlyPromotion = GetConfigIfAvailable (BoostXP);

      if (increaseXPOnlyPromotion == null) {
        return multiplier;
      } else {
        return increaseXPOnlyPromotion.Multiplier;
      }
    }

    /// <summary>
    /// Reuses the Multiplier field as the cooldown value, and returns 0 when the promotion is
    /// unavailable.
    /// </summary>
    public int GetRapidCooldown () {
      int cooldown = 0;
      PromotionConfigType rapidCooldownPromotion = GetConfigIfAvailable (RapidCooldown);

      if (rapidCooldownPromotion == null) {
        return cooldown;
      } else {
        return rapidCooldownPromotion.Multiplier;
      }
    }

    public bool AllCardsAvailabe () {
      PromotionConfigType allCardsAvailable = GetConfigIfAvailable (AllCardsAvailable);
      if (allCardsAvailable == null) {
        return false;
      }
      return true;
    }

    public bool CardsOnSaleAvailable () {
      PromotionConfigType cardsOnSaleAvailable = GetConfigIfAvailable (CardsOnSale);
      if (cardsOnSaleAvailable == null) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Also needs PromoChestPayoutConfig in the game configuration, and either one missing gives
    /// false.
    /// </summary>
    public bool IsIncreasedTreasureChestPayoutActiveAndAvailable () {
      PromotionConfigType increaseedChestPayoutPromotion = GetConfigIfAvailable (IncreasedTreasureChestsPayout);
      var sct = GameLogic.Instance.AppFetcher.GameConfiguration.PromoChestPayoutConfig;
      if (sct != null && increaseedChestPayoutPromotion != null) {
        return true;
      } else {
        return false;
      }
    }

    public PromotionConfigType GetConfigIfAvailable (string type) {
      PromotionConfigType promConfigType = GetConfigByType (type);
      int level = GameLogic.Instance.PlayerStorage.Level;
      if (promConfigType == null)
        return null;
      // A promotion whose MinLevel equals the player's level is available; for example, MinLevel
      // 10 passes at level 10 but not at 9.
      if (!promConfigType.IsActive || promConfigType.MinLevel > level) {
        return null;
      }

      return promConfigType;
    }

    public PromotionConfigType GetConfigByType (string type) {
      if (promoFunc.Invoke () == null || promoFunc.Invoke ().Count == 0) {
        return null;
      }
      PromotionConfigType foundByTypePromo = null;
      // When several entries share a type, only the first one counts.
      foreach (PromotionConfigType config in promoFunc.Invoke ()) {
        if (config.Type == type) {
          foundByTypePromo = config;
          break;
        }
      }
      return foundByTypePromo;
    }

    /// <summary>
    /// Unlike GetConfigIfAvailable, this ignores MinLevel and checks only IsActive.
    /// </summary>
    public bool IsPromoActive (string type) {
      PromotionConfigType promConfigType = GetConfigByType (type);
      if (promConfigType == null)
        return false;
      return promConfigType.IsActive;
    }

    public void ShowDebugInfo () {
      Debug.LogError ("Promotions Data Debug Info:");
      foreach (PromotionConfigType config in promoFunc.Invoke ()) {
        Debug.LogError ("IsActive: " + config.IsActive + " MinLevel: " + config.MinLevel + " Multiplier: " + config.Multiplier + " Type: " + config.Type);
      }
    }
  }
}
