/*
 * Checks that a JSON reply can carry lottery tables as CSV strings. The tables are read into typed
 * lists by a CsvConverter added to the JSON convertor's serializer settings. Only list types
 * registered with AddAviableType are handed to the CSV converter.
 */
using System.Collections.Generic;
using Context.CardResult;
using Context.TreasureChestTypeByPosition;
using TalreBex.Convertors;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J06: the server sends a room's lottery tables as CSV text inside the JSON reply; the fetcher's
    /// converter, set up as LoadingCanvas does, reads them into lists.
    /// </summary>
    public class CsvConverterTests
    {
        /// <summary>
        /// This stands in for the part of the server reply that holds the two CSV-encoded tables.
        /// </summary>
        private class IslandLotteries
        {
            public List<CardResultLotteryData> CardResultLottery { get; set; }
            public List<ChestTypeLotteryData> ChestTypeLottery { get; set; }
        }

        [Fact]
        public void J06_CsvConverter_ReadsACsvListFieldOfAServerReply()
        {
            var convertor = new JsonNetConvertor();
            var csvConverter = new CsvConverter();
            // These two list types are registered with the CSV converter, which handles them once
            // it is added to the serializer below.
            csvConverter.AddAviableType(typeof(List<CardResultLotteryData>));
            csvConverter.AddAviableType(typeof(List<ChestTypeLotteryData>));
            convertor.JsonSerializerSettings.Converters.Add(csvConverter);
            // The first table ends its rows with CRLF and the second with LF. The second table's
            // type cell is a quoted CSV field whose doubled quotes hold a JSON object.
            var reply = """
                {
                  "cardResultLottery": "kind,probability\r\nwin_win_bomb_booster,0.25\r\nlose,0.75\r\n",
                  "chestTypeLottery": "position,type\n3,\"{\"\"gold\"\":0.5,\"\"silver\"\":0.5}\""
                }
                """;

            var lotteries = convertor.ParseJson<IslandLotteries>(reply);

            Assert.Equal(2, lotteries.CardResultLottery.Count);
            Assert.Equal("win_win_bomb_booster", lotteries.CardResultLottery[0].kind);
            Assert.Equal(0.75, lotteries.CardResultLottery[1].probability);
            Assert.Equal(3, lotteries.ChestTypeLottery[0].position);
            // The type cell is read into a dictionary keyed by chest type, so "silver" maps to
            // 0.5.
            Assert.Equal(0.5, lotteries.ChestTypeLottery[0].type["silver"]);
        }
    }
}
