// LevelMap's sheet rules: cell syntax and object errors, totems, parameters, lanes, exit, CSV read
// back, shortest path and the path iterator.
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Builds LevelMap objects straight from sheet text, with no engine or scenes, and checks parse
/// errors, placement and path queries.
/// </summary>
public class LevelMapTests {
	// Rows top to bottom of the sheet; the last row is y = 0.
	static LevelMap Sheet(params string[] rows) {
		return new LevelMap("settings(levelID=t)\n" + string.Join("\n", rows));
	}

	static MapPoint P(int x, int y, int floor = 0) {
		return new MapPoint(x, y, floor);
	}

	[Theory]
	[InlineData("settings(levelID=t)", "tile_wood_1(", "Unclosed params list at [2, 1]")]
	[InlineData("settings(levelID=t)", "(id=1)", "Unexpected '(': obect name is missing at [2, 1]")]
	[InlineData("settings(levelID=t)", "coin(a(b))", "Unexpected '(' at [2, 1]")]
	[InlineData("settings(levelID=t)", "coin)", "Unexpected ')' at [2, 1]")]
	[InlineData("settings(levelID=t)", "dragon", "Unknown object name 'dragon'")]
	[InlineData("settings(levelID=t)", "door(opened)", "Unknown object name 'door'")]
	[InlineData("settings(levelID=t)", "totem_1", "Totem without id attribute")]
	[InlineData("settings(levelID=t)", "totem_1(id=x)", "Totem id is not a number")]
	[InlineData("settings(levelID=t)", "totem_1(id=-2)", "Invalid totem id -2")]
	[InlineData("coin", "", "only settings are available at 0,0")]
	[InlineData("settings(levelID=t", "", "Unclosed params list at settings")]
	public void BadCellIsListedOnceAndPlacesNothing(string settings, string cell, string error) {
		// The bad cell is column 2 of the only map row, reported at [2, 1] because the settings
		// line is row 0. Its slot [2, 0, 0] must stay empty while totem 1 at column 0 is still
		// read. The last two cases break the settings line instead and leave the cell blank.
		LevelMap map = new LevelMap(settings + "\ntile_wood_1; totem_1(id=1),tile_wood_1,tile_wood_1; " + cell);
		Assert.Equal(new[] { error }, map.errors);
		Assert.Null(map.constructions[2, 0, 0]);
		Assert.Single(map.totems);
	}

	[Fact]
	public void TotemsFaceAlongThePathFromThePreviousTotemAndTotemOneIsRequiredWithoutBosses() {
		// Rows from the top: totem 2 at (3,3), totem 3 at (3,2), a tile at (3,1), then start
		// (0,0), totem 1 (1,0) and id 2 again at (3,0). The duplicate id raises no error, and
		// (3,0) is kept. Totem 2 is reached from totem 1 going right, totem 3 from totem 2 going
		// up.
		LevelMap map = Sheet(
			",,,tile_wood_1; totem_1(id=2)",
			",,,tile_wood_1; totem_1(id=3)",
			",,,tile_wood_1",
			"tile_wood_1; start(direction=up),tile_wood_1; totem_1(id=1),tile_wood_1,tile_wood_1; totem_1(id=2)");
		Assert.Empty(map.errors);
		Assert.Equal(3, map.totems.Count);
		Assert.Equal(P(3, 0), map.totems[2].position);
		Assert.Equal(MovementDirection.Up, map.totems[1].direction);
		Assert.Equal(MovementDirection.Right, map.totems[2].direction);
		Assert.Equal(MovementDirection.Up, map.totems[3].direction);

		// With no bosses and no totem 1, the constructor throws rather than listing an error. A
		// positive bosses_total lifts that need, and the unset boss fields take the values checked
		// next.
		Assert.Throws<KeyNotFoundException>(() => Sheet("tile_wood_1,tile_wood_1"));
		LevelMap bosses = new LevelMap("settings(levelID=b; bosses_total=3; bosses_coins_max=7)\ntile_wood_1,tile_wood_1");
		Assert.Equal("b", bosses.levelID);
		BossesInfo b = bosses.bosses.Value;
		Assert.Equal(new object[] { 3, 4, 4f, 10f, 0, 7 }, new object[] { b.total, b.max, b.spawnInterval, b.speedupDelay, b.coinsMin, b.coinsMax });
		Assert.Null(new LevelMap("settings(levelID=b; bosses_total=0)\ntile_wood_1; totem_1(id=1)").bosses);
	}

	[Theory]
	[InlineData("palm(rotate=270; scale=0.5)", ConstructionObject.Palm, -90, 0.5f, 0)]
	[InlineData("statue(rotate=45)", ConstructionObject.Statue, 0, 1f, 0)]
	[InlineData("boss(scale=2; rotate=180)", ConstructionObject.Boss, 180, 0.4f, 0)]
	[InlineData("arch(rotate=-90; scale=3)", ConstructionObject.Arch, -90, 1f, 0)]
	[InlineData("lily(floor=1; rotate=90)", ConstructionObject.Lily, 90, 1f, 1)]
	public void RotationScaleAndFloorParameters(string cell, ConstructionObject type, int rotation, float scale, int floor) {
		LevelMap map = Sheet("tile_wood_1; totem_1(id=1),tile_wood_1; " + cell);
		// Constructions are indexed [x, y, floor]. The expected values differ from the cells:
		// rotate=270 reads as -90, a statue's 45 as 0, an arch's scale 3 as 1 and a boss's scale 2
		// as 0.4.
		Construction c = map.constructions[1, 0, floor];
		Assert.Equal(type, c.type);
		Assert.Equal(rotation, c.rotation);
		Assert.Equal(scale, c.scale);
		Assert.Equal(P(1, 0, floor), c.position);
	}

	[Fact]
	public void LanesAreConnectedTilesOfOneFloorAndHidingKeepsThem() {
		// Floor 0 has (0,2), (1,2) and (3,2) on top, then (1,1) and the hidden riff at (3,1), then
		// (0,0), bamboo (1,0) and (3,0); floor-1 tiles lie at (0,0) and (1,0).
		LevelMap map = Sheet(
			"tile_wood_1,tile_wood_1,,tile_wood_1",
			",tile_wood_1,,tile_riff(hide_group=2)",
			"tile_wood_1; totem_1(id=1); tile_wood_1(floor=1),tile_bamboo_1; tile_wood_1(floor=1),,tile_wood_1");
		// These are linked through (1,2), (1,1) and the bamboo at (1,0), so bamboo counts as part
		// of a lane.
		Assert.True(map.HaveSameLane(P(0, 2), P(0, 0)));
		// From (3,0) only column 3 can be reached, because column 2 holds nothing.
		Assert.False(map.HaveSameLane(P(0, 0), P(3, 0)));
		Assert.False(map.HaveSameLane(P(0, 0), P(2, 0)));
		Assert.False(map.HaveSameLane(P(0, 0), P(0, 0, 1)));
		Assert.True(map.HaveSameLane(P(0, 0, 1), P(1, 0, 1)));
		Assert.Equal(new[] { P(3, 1) }, map.HideGroup(2));
		Assert.False(map.IsWalkablePoint(P(3, 1)));
		// The riff is not walkable, yet the lane through it still joins (3,2) and (3,0).
		Assert.True(map.HaveSameLane(P(3, 2), P(3, 0)));
	}

	[Theory]
	[InlineData("up", 180)]
	[InlineData("up down left right", 180)]
	[InlineData("down left", 0)]
	[InlineData("right left", -90)]
	[InlineData("left", 90)]
	[InlineData("", null)]
	public void ExitFacesItsFirstWalkableNeighbour(string neighbours, int? rotation) {
		// Puts a tile on each named side of the exit at (1,1); the bottom row also gives the
		// required totem 1.
		System.Func<string, string> t = side => neighbours.Contains(side) ? "tile_wood_1" : "";
		LevelMap map = Sheet(
			"," + t("up") + ",",
			t("left") + ",exit," + t("right"),
			"tile_wood_1; totem_1(id=1)," + t("down") + ",");
		Construction exit = map.GetConstruction(map.playerExitPoint, ConstructionObject.Exit);
		// The cases give the order up, down, right, left: the first present side sets the
		// rotation. With no side, no Exit construction is found, so the value is null.
		Assert.Equal(rotation, exit == null ? (int?)null : exit.rotation);
	}

	[Fact]
	public void ConvertToCSVReadsBackTheSameLevel() {
		// The trailing newline adds an empty row at y=0, so the three written rows land at y=3, 2
		// and 1, with the exit at (0,3) and the spawn at (0,1).
		LevelMap a = new LevelMap("settings(levelID=7; bosses_total=2; bosses_coins_max=5)\n" +
			"exit; tile_wood_1,tile_bamboo_1; coin(direction=down),tile_riff; door(id=2; opened; rotate=90),tile_wood_1; palm(scale=0.5; rotate=180)\n" +
			",tile_wood_1; tutorial(event=turn; direction=left; stop=1),tile_wood_1; button(doorid=2; action=close),tile_wood_1; button(doorid=2)\n" +
			"tile_wood_1; start(direction=up); totem_1(id=1),tile_wood_1; storm(direction=left; distance=3),tile_wood_1,tile_wood_1; hide(group=4)\n");
		string csv = a.ConvertToCSV();
		LevelMap b = new LevelMap(csv);
		Assert.Empty(b.errors);
		// Writing b gives back exactly the text it was read from, so one pass reaches a fixed
		// form.
		Assert.Equal(csv, b.ConvertToCSV());
		Assert.Equal("7", b.levelID);
		Assert.Equal(new[] { 2, 5 }, new[] { b.bosses.Value.total, b.bosses.Value.coinsMax });
		Assert.Equal(P(0, 1), b.playerSpawnPoint);
		Assert.Equal(MovementDirection.Up, b.playerSpawnDirection);
		// The exit's down neighbour (0,2) is empty, so its right neighbour sets -90.
		Assert.Equal(-90, b.GetConstruction(P(0, 3), ConstructionObject.Exit).rotation);
		for (int x = 0; x < 4; x++) {
			for (int y = 0; y < 4; y++) {
				Assert.Equal(a.floor[x, y, 0] == null ? null : a.floor[x, y, 0].csv_name, b.floor[x, y, 0] == null ? null : b.floor[x, y, 0].csv_name);
				Construction ca = a.constructions[x, y, 0], cb = b.constructions[x, y, 0];
				Assert.Equal(ca == null ? null : ca.type + string.Join(";", ca.csv_args), cb == null ? null : cb.type + string.Join(";", cb.csv_args));
				Assert.Equal(a.tutorialEvents[x, y, 0].HasValue, b.tutorialEvents[x, y, 0].HasValue);
			}
		}
		// action=close yields the closing-button type, and a coin with direction=down gets bottom
		// set.
		Assert.IsType<DoorClosingButton>(b.constructions[2, 2, 0]);
		Assert.True(((Coin)b.constructions[1, 3, 0]).bottom);
		Assert.Equal(MovementDirection.Left, b.TutorialEventAtMapPoint(P(1, 2)).Value.swipeDirection);
	}

	/// <summary>A sheet's decimals have a dot in any culture: read as such and written back so.</summary>
	[Fact]
	public void DecimalsReadAndWriteWithADotInACommaCulture() {
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma; the finally puts the culture back so later tests
		// parse as before.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try {
			LevelMap map = new LevelMap("settings(levelID=b; bosses_total=1; bosses_spawn_interval=2.5)\nstart(direction=right); tile_wood_1,tile_wood_1; palm(scale=0.5),exit; tile_wood_1");
			Assert.Empty(map.errors);
			Assert.Equal(2.5f, map.bosses.Value.spawnInterval);
			Assert.Equal(0.5f, map.constructions[1, 0, 0].scale);
			string csv = map.ConvertToCSV();
			Assert.Contains("bosses_spawn_interval=2.5;", csv);
			Assert.Contains("palm(scale=0.50)", csv);
		} finally {
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ShortestPathRunsFromSourceToTheCellBeforeTheTarget() {
		// Walkable cells are x=0,1,2,4 on top, x=0,2 in the middle and x=0,1,2 at the bottom. From
		// (0,0) to (2,2), four steps go up the left column or along the bottom and up x=2.
		LevelMap map = Sheet(
			"tile_wood_1,tile_wood_1,tile_wood_1,,tile_wood_1",
			"tile_wood_1,,tile_wood_1",
			"tile_wood_1; totem_1(id=1),tile_wood_1,tile_wood_1");
		// Two paths of equal length: the walk back from the target prefers its left neighbour.
		Assert.Equal(new[] { P(0, 0), P(0, 1), P(0, 2), P(1, 2) }, map.ShortestPath(P(0, 0), P(2, 2)));
		// Neighbouring cells give only the source. The same cell, an empty target such as (1,1)
		// and the cut-off cell (4,2) all give null.
		Assert.Equal(new[] { P(2, 2) }, map.ShortestPath(P(2, 2), P(2, 1)));
		Assert.Null(map.ShortestPath(P(0, 0), P(0, 0)));
		Assert.Null(map.ShortestPath(P(0, 0), P(1, 1)));
		Assert.Null(map.ShortestPath(P(0, 0), P(4, 2)));
	}

	static string Walk(PathIterator it) {
		List<string> steps = new List<string>();
		foreach (MapPoint p in it) {
			steps.Add(p.x + "," + p.y);
		}
		return string.Join(" ", steps);
	}

	[Fact]
	public void PathIteratorGoesStraightThenLeftThenRightAndStopsAtADeadEnd() {
		// Spawn at (0,1) facing right, with tiles at (1,1) and directly above and below it.
		LevelMap map = Sheet(
			",tile_wood_1",
			"tile_wood_1; start(direction=right),tile_wood_1; totem_1(id=1)",
			",tile_wood_1");
		PathIterator it = map.GetPathIterator();
		// The spawn is not yielded. At (1,1) the cell straight ahead is empty, so the path turns
		// left (up) to (1,2), where it stops.
		Assert.Equal("1,1 1,2", Walk(it));
		// Once the iterator is used up, MoveNext stays false and Current throws.
		Assert.False(it.MoveNext());
		Assert.Throws<System.InvalidOperationException>(() => it.Current);
		// Facing left at (1,2), left is down, giving (1,1) then (1,0). Facing left at (1,0), left
		// is off the map, so the path turns right (up).
		Assert.Equal("1,1 1,0", Walk(map.GetPathIterator(P(1, 2), MovementDirection.Left)));
		Assert.Equal("1,1 1,2", Walk(map.GetPathIterator(P(1, 0), MovementDirection.Left)));
		Assert.Equal("", Walk(map.GetPathIterator(P(0, 1), MovementDirection.None)));
	}
}
