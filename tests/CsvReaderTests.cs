/*
 * Checks how CsvReader loads and splits semicolon-separated tables. A table written under
 * CsvReader.SettingsDBPath is expected to replace the bundled Resources table with the same name.
 * The tests cover headers, quoted fields, decimal commas, missing or header-only tables, and
 * LoadDictionary's handling of gaps.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class CsvReaderTests : World
{
    void WriteDownloadedTable(string name, string text)
    {
        var path = Path.Combine(CsvReader.SettingsDBPath, name + ".csv");
        // The name may hold folders, such as "Maps/Dungeons/DungeonLevels", so the folders are
        // created first; WriteAllText would fail on a missing folder.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    [Fact]
    public void LoadLinesReadsABundledTableWithItsHeaders()
    {
        Dictionary<string, int> headers;
        var lines = CsvReader.LoadLines("Maps/Dungeons/DungeonLevels", out headers);

        Assert.Equal(0, headers["DungeonId"]);
        var row = CsvReader.SplitCsvLine(lines[1]);
        Assert.Equal("Dungeon_1", row[headers["DungeonId"]]);
        Assert.Equal(500, CsvReader.csvValueToInt(row[headers["UpgradeCost"]], 0));
    }

    [Fact]
    public void ADownloadedTableTakesThePlaceOfTheBundledOne()
    {
        // The header repeats "Id", and the test expects index 0, so the first occurrence wins. Two
        // CRLF-ended lines give three entries. The quoted field keeps its semicolon, and ""
        // becomes one quote.
        WriteDownloadedTable("Maps/Dungeons/DungeonLevels", "Id;Name;Id;Cost\r\nviking;\"Erik; the \"\"Red\"\"\";x;1,5\r\n");

        Dictionary<string, int> headers;
        var lines = CsvReader.LoadLines("Maps/Dungeons/DungeonLevels", out headers);

        Assert.Equal(3, lines.Length);
        Assert.Equal(0, headers["Id"]);
        Assert.Equal(3, headers["Cost"]);
        var grid = CsvReader.SplitCsvGrid(lines[1]);
        // The grid is indexed column first, then row.
        Assert.Equal("Erik; the \"Red\"", grid[1, 0]);
        Assert.Equal(1.5f, CsvReader.csvValueToFloat(grid[3, 0], 0));
    }

    [Fact]
    public void AMinibossRowEndingInAShortSummonKeepsTheWholeSummonsBeforeIt()
    {
        // After goblins_2 the row carries a second summon, "Health;0.25", that has no pack name.
        WriteDownloadedTable("Maps/Waves/minibosses", "MinibossId;SummonConditionType;ConditionValue;SpawnPackName\nTrollMiniboss;Health;0.5;goblins_2;Health;0.25\n");

        Assert.True(MissionsDB.Instance.Reload());
        var summon = Assert.Single(MissionsDB.Instance.GetMinibossInfo("TrollMiniboss").PacksToSpawn);
        Assert.Equal("goblins_2", summon.SpawnPackName);
    }

    [Fact]
    public void ATableWithOnlyItsHeaderOrMissingIsNoTable()
    {
        WriteDownloadedTable("Empty", "Id;Name");
        Dictionary<string, int> headers;

        Assert.Null(CsvReader.LoadLines("Empty", out headers));
        Assert.Null(CsvReader.LoadLines("NoSuchTable", out headers));
    }

    [Fact]
    public void LoadDictionaryTrimsTrailingGapsAndDropsAParameterWithAGapInside()
    {
        // Armor has a gap in row 2 before the 7 in row 3, so armor is dropped. Speed has only
        // trailing gaps, so it trims to [2].
        var values = CsvReader.LoadDictionary("hp;armor;speed\n1;5;2\n2;;\n3;7;\n");

        Assert.Equal(new[] { 1f, 2f, 3f }, values["hp"]);
        Assert.False(values.ContainsKey("armor"));
        Assert.Equal(new[] { 2f }, values["speed"]);
        Assert.Null(CsvReader.LoadDictionary("hp;armor"));
    }
}
