/*
 * Round-trips a full game data tree through DataBuilder and checks nothing is lost. NewRoot builds
 * a Root whose packages, levels, collections, character items and daily packs carry set values;
 * the test serializes it into a MemoryStream, rewinds, reads it back as a Root and compares the
 * two by their JSON.
 */
using System.IO;
using System.Text.Json;
using Data;
using Xunit;

/// <summary>J2: the game data format, through DataBuilder.</summary>
public class DataFormatTests : GameTest
{
    static Data.Level NewLevel(int i)
    {
        return new Data.Level
        {
            key = "lv" + i, index = i, time = 60 + i, missionTypes = new[] { 0, 1 }, missionAmounts = new[] { 4, 90 },
            starScores = new[] { 10, 20, 30 }, tileSet = new[] { 1, 2 }, spTileSet = new[] { true, false },
            tiles = new[] { "0101000000", "0200020000" },
        };
    }

    static Root NewRoot()
    {
        return new Root
        {
            gameData = new GameData { key = "game" },
            packages = new[]
            {
                new Package
                {
                    key = "pack0", display = "Green", needStarCount = 12, maxBoardSize = 8, isPublished = true, isPremiumPack = true,
                    id = "green", levels = new[] { NewLevel(0), NewLevel(1) },
                    collections = new[] { new Collection { key = "c0", collection = new[] { 1, 3 } } },
                },
            },
            character = new Character { key = "rolly" },
            characterItems = new[] { new Data.CharacterItem { key = "item", name = "ribbon", category = 2, number = 3, price = 40, type = 1 } },
            dailyPacks = new[] { new DailyPack { key = "daily", rewardTypes = new[] { "coin", "cloth" }, rewardAmounts = new[] { 5, 203 }, levels = new[] { NewLevel(2) } } },
        };
    }

    /// <summary>
    /// System.Text.Json writes only properties unless IncludeFields is set, so public fields would
    /// otherwise drop out of the comparison.
    /// </summary>
    static string Json(object o) { return JsonSerializer.Serialize(o, new JsonSerializerOptions { IncludeFields = true }); }

    [Fact]
    public void EveryMappedTypeIsWrittenAndReadBackEqual()
    {
        var root = NewRoot();
        var model = new DataBuilder();
        var stream = new MemoryStream();
        model.Serialize(stream, root);
        // Deserialize reads from the current position, which Serialize left at the end.
        stream.Position = 0;
        var back = (Root)model.Deserialize(stream, null, typeof(Root));

        Assert.Equal(Json(root), Json(back));
        // The one character item has category 2 and number 3, so this lookup must find it by those
        // two values.
        Assert.Equal("ribbon", back.GetCharacterItemWithNumber(2, 3).name);
    }
}
