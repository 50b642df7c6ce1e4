/*
 * Read-only view of a slot machine setup: a payline count, a default grid of symbol names, and
 * lists of symbols, paytable, probabilities, rigged combinations and feature items.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace Slotmachine.Logic.Models
{
    public interface ISlotmachineConfigurationModel 
    {
        byte Paylines { get; }
        /// <summary>
        /// Jagged array of symbol names whose row and column counts the type leaves open.
        /// </summary>
        String[][] DefaultCombination { get; }
        List<SymbolItemData> Symbols { get; }
        List<PaytableItemData> Paytable { get; }
        List<CombinationProbabilityData> CombinationProbabilities { get; }
        List<CombinationItem> RiggedCombinations { get; }
        List<DigitSymbolData> DigitSymbols { get; }
        List<WheelOfFortuneItem> WheelOfFortune { get; }
        List<GoagainItem> GoagainItems { get; }
        List<ExpandSymbolData> ExpandSymbols { get; }
        List<TakeDealItem> TakeDealItems { get; }
    }
}
