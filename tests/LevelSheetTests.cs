using System.IO;
using Xunit;

public class LevelSheetTests {
	/// <summary>The shipped levels parse without errors; level 1 written back with ConvertToCSV
	/// reads back as the same map (tiles, objects with their parameters, tutorials, start, exit,
	/// totems), and writing that again gives the same sheet.</summary>
	[Fact]
	public void ShippedLevelReadsBackTheSame() {
		for (int id = 0; id <= 4; id++) {
			Assert.Empty(new LevelMap(Sheet(id)).errors);
		}
		LevelMap map = new LevelMap(Sheet(1));
		string csv = map.ConvertToCSV();
		LevelMap again = new LevelMap(csv);

		Assert.Empty(again.errors);
		Assert.Equal(map.playerSpawnPoint, again.playerSpawnPoint);
		Assert.Equal(map.playerSpawnDirection, again.playerSpawnDirection);
		Assert.Equal(map.playerExitPoint, again.playerExitPoint);
		Assert.Equal(map.totems.Keys, again.totems.Keys);
		for (int x = 0; x < map.size.width; x++) {
			for (int y = 0; y < map.size.height; y++) {
				Assert.Equal(Cell(map, x, y), Cell(again, x, y));
			}
		}
		Assert.Contains("door(id=1)", csv);
		Assert.Contains("button(doorid=1)", csv);
		Assert.Equal(csv, again.ConvertToCSV());
	}

	static string Sheet(int id) {
		return File.ReadAllText(Path.Combine(GameTest.Root, "Assets", "Resources", "levels", "level_" + id + ".csv"));
	}

	static string Cell(LevelMap m, int x, int y) {
		// The written sheet ends at the last occupied column, before the shipped one's empty border.
		if (x >= m.size.width) {
			return "-";
		}
		string s = m.floor[x, y, 0] == null ? "-" : m.floor[x, y, 0].csv_name;
		Construction c = m.constructions[x, y, 0];
		if (c != null) {
			s += " " + c.type + "(" + string.Join(";", c.csv_args) + ")";
		}
		if (m.tutorialEvents[x, y, 0].HasValue) {
			TutorialEvent t = m.tutorialEvents[x, y, 0].Value;
			s += " " + t.type + " " + t.swipeDirection + " " + t.stopDistance;
		}
		return s;
	}
}
