/*
 * Builds a level from CSV text and can write floor 0 back out in the same format. Cell 0,0 holds a
 * settings object, and every other cell holds one or more objects written as name or
 * name(key=value;...), which fill floor, construction, tutorial-event and instruction grids
 * indexed [x, y, floor]. Loading runs in a fixed order: settings, then every map cell, then lane
 * numbering over connected tiles, then the exit construction facing a walkable neighbour, then,
 * for levels without bosses, totem facing. Most parse problems go into errors instead of being
 * thrown. At runtime the map answers walkability, lane, event and construction queries, finds
 * shortest paths by wave spreading, and moves or hides tiles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class LevelMap {
	/// <summary>
	/// Set from the settings key levelID and written first in the settings cell by ConvertToCSV.
	/// </summary>
	public string levelID = string.Empty;
	/// <summary>
	/// Totems by the id given in totem_1(id=N). A repeated id replaces the dictionary entry, but
	/// the earlier totem stays in its construction cell.
	/// </summary>
	public Dictionary<int, Totem> totems = new Dictionary<int, Totem> ();
	/// <summary>
	/// Replaced as a whole each time a settings object is parsed. Keys written without a value map
	/// to null.
	/// </summary>
	public Dictionary<string, string> settings = new Dictionary<string, string>();
	private List<GameModeSwitchEvent> gameModeSwitchEvents;

	public LevelMap(string text, bool editorMode = false) {
		this.errors = new List<string> ();
		CreateLevelMapFromCSV (text, editorMode);
	}
	/// <summary>
	/// Allocates only floor and constructions, so errors, tutorialEvents, instructions and the
	/// mode-switch list stay null on maps built this way.
	/// </summary>
	public LevelMap(int width, int height, int floors) {
		this.size = new MapSize () { width = width, height = height, floors = floors };
		this.floor = new FloorTile[this.size.width,this.size.height,this.size.floors];
		this.constructions = new Construction[this.size.width,this.size.height,this.size.floors];
	}

	/// <summary>
	/// Parse messages, each ending with " at settings" or " at [col, row]" in CSV coordinates, not
	/// map coordinates.
	/// </summary>
	public List<string> errors { get; private set; }	
	public MapPoint playerSpawnPoint { get; set; }
	public MovementDirection playerSpawnDirection { get; set; }
	public MapPoint playerExitPoint { get; set; }
	public MapSize size { get; private set; }
	/// <summary>
	/// Each cell holds at most one tile, and the construction grid is separate, so a tile and a
	/// construction can share a cell.
	/// </summary>
	public FloorTile[,,] floor { get; private set; }
	public Construction[,,] constructions { get; private set; }
	public TutorialEvent?[,,] tutorialEvents { get; private set; }
	public List<Instruction>[,,] instructions { get; private set; }
	/// <summary>
	/// Null unless the settings give bosses_total above 0.
	/// </summary>
	public BossesInfo? bosses { get; private set;}

	/// <summary>
	/// Writes only floor 0. It first finds the occupied bounding box: the largest occupied x and y
	/// and the smallest occupied y. Cells beyond the largest x or y are not written.
	/// </summary>
	public string ConvertToCSV() {		
		int width = 0;
		int height = 0;
		// If floor 0 is empty, minh stays at this sentinel. Every row then counts as below minh,
		// and rows are written in plain order.
		int minh = 10000;
		for (int h = 0; h < this.size.height; h++) {
			for (int w = 0; w < this.size.width; w++) {
				if (this.floor [w, h, 0] != null || this.constructions [w, h, 0] != null) {
					if (w > width) {
						width = w;
					}
					if (h > height) {					
						height = h;
					}
					if (h < minh) {
						minh = h;
					}
				}
			}
		}
		// Appends one object's CSV text to a cell, using "; " between objects and ";" between
		// arguments. For example, "exit" plus a name n with arguments a and b gives "exit;
		// n(a;b)". A null object leaves the text unchanged.
		System.Func<string, ICSVConvertable, string> addCsvName = (result, obj) => {
			if (obj == null) {
				return result;
			}
			string delim = "; ";			
			if (result.Length == 0) {
				delim = string.Empty;
			}
			string name = obj.csv_name;
			string args = string.Join(";", obj.csv_args);
			if (args.Length > 0) {
				return result + delim + name + "(" + args + ")"; 
			} else {
				return result + delim + name;
			}
		};
		int h1 = height + 1;
		int w1 = width + 1;
		// Slot 0 holds the settings row, and slots 1 to h1 hold map rows 0 to height.
		string[] results = new string[h1 + 1];
		// Sized to the row width so the settings line has as many columns as the map rows. Only
		// entry 0 is set, and string.Join writes the null entries as empty, so with w1 = 3 the
		// line is "settings(...),,".
		string[] settingList = new string[w1];
		settingList [0] = "settings(levelID=" + this.levelID;
		// Only levelID and the boss keys are written. Any other key kept in settings is not
		// written back, and the float values use the invariant culture so they parse back the same
		// way.
		if (bosses.HasValue) {
			if (bosses.Value.total > 0) {
				settingList [0] += "; bosses_total=" + bosses.Value.total;
				settingList [0] += "; bosses_max=" + bosses.Value.max;
				settingList [0] += "; bosses_spawn_interval=" + bosses.Value.spawnInterval.ToString(CultureInfo.InvariantCulture);
				settingList [0] += "; bosses_speedup_delay=" + bosses.Value.speedupDelay.ToString(CultureInfo.InvariantCulture);
				settingList [0] += "; bosses_coins_min=" + bosses.Value.coinsMin;
				settingList [0] += "; bosses_coins_max=" + bosses.Value.coinsMax;
			}
		}
		settingList [0] += ")";
		results [0] = string.Join (",", settingList);
		for (int h = 0; h < h1; h++) {
			string[] row = new string[w1];
			for (int w = 0; w < w1; w++) {
				row [w] = string.Empty;
				if (playerSpawnPoint.x == w && playerSpawnPoint.y == h && playerSpawnPoint.floor == 0) {
					row [w] = "start(direction=" + this.playerSpawnDirection.asString () + ")";
				}
				// The exit is checked after the start, so if both sit on the same cell, "exit"
				// replaces the start text.
				if (playerExitPoint.x == w && playerExitPoint.y == h && playerExitPoint.floor == 0) {
					row [w] = "exit";
				}
				row [w] = addCsvName (row [w], floor [w, h, 0]);
				row [w] = addCsvName (row [w], constructions [w, h, 0]);
				// Checked because the size-only constructor never allocates this grid.
				if (this.tutorialEvents != null) {
					if (this.tutorialEvents [w, h, 0].HasValue) {
						row [w] = addCsvName (row [w], this.tutorialEvents [w, h, 0].Value);
					}
				}
			}
			// Rows below minh are written top-down, and occupied rows are written in reverse so
			// that higher y comes first. For example, with minh = 2 and height = 5 (h1 = 6): h = 0
			// goes to slot 1, h = 2 to slot 6, and h = 5 to slot 3, so slots 1 to 6 are each
			// filled once.
			if (h < minh) {
				results [h + 1] = string.Join (",", row);
			} else {
				results [h1 - h + minh] = string.Join (",", row);
			}			
		}
		return string.Join ("\n", results);
	}

	/// <summary>
	/// Fills every grid from the CSV grid, then derives lanes, the exit construction and totem
	/// directions. Later steps read what earlier ones built, so the order matters.
	/// </summary>
	private void CreateLevelMapFromCSV(string text, bool editorMode) {
		string[,] data = CSVReader.SplitCsvGrid (text);
		// Row 0 of the grid is the settings row, so the map height leaves it out.
		int width = data.GetUpperBound (0);
		int height = data.GetUpperBound (1) - 1;
		// Editor mode always uses a 500 by 500 grid so there is room to edit beyond the loaded
		// content. Floors are always 2.
		this.size = new MapSize () { width = editorMode ? 500 : width, height = editorMode ? 500 : height, floors = 2 };
		this.floor = new FloorTile[this.size.width,this.size.height,this.size.floors];
		this.tutorialEvents = new TutorialEvent?[this.size.width,this.size.height,this.size.floors];
		this.constructions = new Construction[this.size.width,this.size.height,this.size.floors];
		this.gameModeSwitchEvents = new List<GameModeSwitchEvent>();
		this.instructions = new List<Instruction>[this.size.width,this.size.height,this.size.floors];
		this.bosses = null;
		// Settings are parsed first so that bosses is known before the totem step at the end.
		ProcessCSVLevelSettings (data [0, 0]);
		int emptyRows = 0;
		// Leading rows with no text in columns 0 to width-1 are skipped and counted. Once the
		// first non-empty row appears, every later row is processed, empty or not.
		bool firstRow = false;
		for (int row = 1; row < height+1; row++) {
			if (!firstRow) {
				bool empty = true;
				for (int col = 0; col < width; col++) {
					if (!String.IsNullOrEmpty (data [col, row])) {
						empty = false;
						break;
					}
				}
				if (empty) {
					emptyRows++;
					continue;
				} else {
					firstRow = true;
				}
			}
			for (int i = 0; i < width; i++) {			
				int x = i;
				// CSV rows run top-down while y runs bottom-up, and skipped rows shift content
				// upward. For example, with height = 5 and one empty leading row, row 2 maps to y
				// = 5 - 2 + 1 = 4, the top row.
				int y = height - row;
				string cell = data [i, row];
				ProcessCSVMapCellContents(cell, x, y + emptyRows, i, row);
			}			
		}
		//set lanes
		int lane = 1;
		for (int f = 0; f < this.size.floors; f++) {
			for (int h = 0; h < this.size.height; h++) {
				for (int w = 0; w < this.size.width; w++) {
					FloorTile tile = this.floor [w, h, f];
					if (tile == null) {
						continue;
					}
					if (tile.lane_id != 0) {
						continue;
					}
					CreateLane (w, h, f, lane++);
				}
			}
		}
		//process exit point
		MapPoint p = playerExitPoint.Next (MovementDirection.Up, 1);
		if (IsWalkablePoint(p)) {
			PutConstructionObject (ConstructionObject.Exit, this.playerExitPoint.x, this.playerExitPoint.y, this.playerExitPoint.floor, 180);
		} else {
			p = playerExitPoint.Next (MovementDirection.Down, 1);
			if (IsWalkablePoint(p)) {
				PutConstructionObject (ConstructionObject.Exit, this.playerExitPoint.x, this.playerExitPoint.y, this.playerExitPoint.floor, 0);
			} else {
				p = playerExitPoint.Next (MovementDirection.Right, 1);
				if (IsWalkablePoint(p)) {
					PutConstructionObject (ConstructionObject.Exit, this.playerExitPoint.x, this.playerExitPoint.y, this.playerExitPoint.floor, -90);
				} else {
					p = playerExitPoint.Next (MovementDirection.Left, 1);
					if (IsWalkablePoint(p)) {
						PutConstructionObject (ConstructionObject.Exit, this.playerExitPoint.x, this.playerExitPoint.y, this.playerExitPoint.floor, 90);
					}
				}
			}
		}
		// Totem directions are set only on levels without bosses.
		if (!bosses.HasValue) {
			AdjustTotemsDirection ();
		}
	}
		
	/// <summary>
	/// Points each totem along the route from the totem before it. Totem 1 takes the player's spawn
	/// direction.
	/// </summary>
	private void AdjustTotemsDirection() {
		// Needs a totem with id 1. Without one, the dictionary indexer throws KeyNotFoundException
		// out of the constructor.
		Totem prevTotem = totems[1];
		prevTotem.direction = playerSpawnDirection;
		// SortedList orders totems by id, so each totem is reached from the one with the next
		// lower id.
		SortedList<int, Totem> sortedTotems = new SortedList<int, Totem>(this.totems);
		foreach (Totem totem in sortedTotems.Values) {
			if (totem.id == 1) {
				continue;
			}
			// Each path is measured from the totem before it.
			List<MapPoint> path = ShortestPath(prevTotem.position, totem.position);
			// An unreachable totem is logged and keeps its direction. prevTotem is not moved, so
			// the next totem is measured from the last reachable one.
			if (path == null || path.Count == 0) {
				UnityEngine.Debug.LogError("Can't reach totem with id " + totem.id);
				continue;
			}
			// ShortestPath leaves out the destination, so the last point is the cell next to the
			// totem on the route. The totem faces the way it is entered.
			totem.direction = MovementDirection.DirectionBetweenPoints(path[path.Count-1], totem.position);
			prevTotem = totem;
		}
	}

	/// <summary>
	/// Same steps as CreateLevelMapFromCSV, but the size always comes from the text, leading empty
	/// rows are not skipped or shifted, and totem directions are not adjusted.
	/// </summary>
	private void CreateLevelMapFromCSV_SAVED(string text) {
		string[,] data = CSVReader.SplitCsvGrid (text);
		this.size = new MapSize () { width = data.GetUpperBound (0), height = data.GetUpperBound (1) - 1, floors = 2 };
		this.floor = new FloorTile[this.size.width,this.size.height,this.size.floors];
		this.tutorialEvents = new TutorialEvent?[this.size.width,this.size.height,this.size.floors];
		this.constructions = new Construction[this.size.width,this.size.height,this.size.floors];
		this.gameModeSwitchEvents = new List<GameModeSwitchEvent>();
		this.instructions = new List<Instruction>[this.size.width,this.size.height,this.size.floors];
		this.bosses = null;
		ProcessCSVLevelSettings (data [0, 0]);
		for (int row = 1; row < this.size.height+1; row++) {
			for (int i = 0; i < this.size.width; i++) {			
				int x = i;
				int y = this.size.height - row;
				string cell = data [i, row];
				ProcessCSVMapCellContents(cell, x, y, i, row);
			}
		}
		//set lanes
		int lane = 1;
		for (int f = 0; f < this.size.floors; f++) {
			for (int h = 0; h < this.size.height; h++) {
				for (int w = 0; w < this.size.width; w++) {
					FloorTile tile = this.floor [w, h, f];
					if (tile == null) {
						continue;
					}
					if (tile.lane_id != 0) {
						continue;
					}
					CreateLane (w, h, f, lane++);
				}
			}
		}
		//process exit point
		MapPoint p = playerExitPoint.Next (MovementDirection.Up, 1);
		if (IsWalkablePoint(p)) {
			PutConstructionObject (ConstructionObject.Exit, this.playerExitPoint.x, this.playerExitPoint.y, this.playerExitPoint.floor, 180);
		} else {
			p = playerExitPoint.Next (MovementDirection.Down, 1);
			if (IsWalkablePoint(p)) {
				PutConstructionObject (ConstructionObject.Exit, this.playerExitPoint.x, this.playerExitPoint.y, this.playerExitPoint.floor, 0);
			} else {
				p = playerExitPoint.Next (MovementDirection.Right, 1);
				if (IsWalkablePoint(p)) {
					PutConstructionObject (ConstructionObject.Exit, this.playerExitPoint.x, this.playerExitPoint.y, this.playerExitPoint.floor, -90);
				} else {
					p = playerExitPoint.Next (MovementDirection.Left, 1);
					if (IsWalkablePoint(p)) {
						PutConstructionObject (ConstructionObject.Exit, this.playerExitPoint.x, this.playerExitPoint.y, this.playerExitPoint.floor, 90);
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Recursive flood fill that gives one lane id to every tile connected through the four
	/// neighbours on floor f. It stops at the grid edge, at empty cells and at tiles that already
	/// have an id, and that last check is what stops the recursion.
	/// </summary>
	private void CreateLane(int x, int y, int f, int lane) {
		if (x >= this.size.width || x < 0 || y >= this.size.height || y < 0 || f >= this.size.floors || f < 0) {
			return;
		}
		FloorTile tile = this.floor [x, y, f];
		if (tile == null) {
			return;
		}
		if (tile.lane_id != 0) {
			return;
		}
		this.floor [x, y, f].lane_id = lane;
		CreateLane (x + 1, y, f, lane);
		CreateLane (x-1, y, f, lane);
		CreateLane (x, y+1, f, lane);
		CreateLane (x, y-1, f, lane);
	}

	/// <summary>
	/// Both points must lie inside the grid, since array indexing throws otherwise. A missing tile
	/// at either point gives false.
	/// </summary>
	public bool HaveSameLane(MapPoint p1, MapPoint p2) {
		FloorTile f1 = this.floor [p1.x, p1.y, p1.floor];
		FloorTile f2 = this.floor [p2.x, p2.y, p2.floor];
		if (f1 == null || f2 == null) {
			return false;
		}		
		return f1.lane_id == f2.lane_id;
	}

	/// <summary>
	/// Parses cell 0,0. Only an object named settings is accepted; any other name is recorded as an
	/// error.
	/// </summary>
	private void ProcessCSVLevelSettings(string data) {
		if (data == null || data == string.Empty) {
			return;
		}
		Action<string, List<string>, bool> handler = (oname, oparams, error) => {
			if (error) {
				this.errors.Add(oname + " at settings");	
			} else {
				if (oname != "settings") {
					this.errors.Add ("only settings are available at 0,0");
				} else {
					BossesInfo bi = new BossesInfo();
					this.settings = ProcessCSVMapObjectParams (oparams);
					if (this.settings.ContainsKey ("levelID")) {
						this.levelID = this.settings ["levelID"];
					}
					if (this.settings.ContainsKey("bosses_total")) {
						// Convert.ToInt16 throws on text that is not a number or does not fit in
						// 16 bits. Nothing here catches that, so it leaves the constructor.
						bi.total = Convert.ToInt16(this.settings["bosses_total"]);
					} else {
						bi.total = 0;
					}
					// Boss values are read only when the total is positive. The defaults are max
					// 4, spawn interval 4, speedup delay 10 and coins 0 to 0.
					if (bi.total > 0) {
						if (this.settings.ContainsKey("bosses_max")) {
							bi.max = Convert.ToInt16(this.settings["bosses_max"]);
						} else {
							bi.max = 4;
						}
						if (this.settings.ContainsKey("bosses_spawn_interval")) {
							// Invariant culture makes "1.5" parse the same whatever the device's
							// locale is.
							bi.spawnInterval = (float)Convert.ToDouble (this.settings ["bosses_spawn_interval"], CultureInfo.InvariantCulture);
						} else {
							bi.spawnInterval = 4f;
						}
						if (this.settings.ContainsKey("bosses_speedup_delay")) {
							bi.speedupDelay = (float)Convert.ToDouble (this.settings ["bosses_speedup_delay"], CultureInfo.InvariantCulture);
						} else {
							bi.speedupDelay = 10f;
						}
						bi.coinsMin = 0;
						bi.coinsMax = 0;
						if (this.settings.ContainsKey("bosses_coins_min")) {
							bi.coinsMin = Convert.ToInt16 (this.settings ["bosses_coins_min"]);
						}
						if (this.settings.ContainsKey("bosses_coins_max")) {
							bi.coinsMax = Convert.ToInt16 (this.settings ["bosses_coins_max"]);
						}
						this.bosses = bi;
					}
				}
			}
		};
		ParseCSVCellData (data, handler);
	}

	/// <summary>
	/// Tokenizes a cell into objects and calls handler once per object, in order. For example,
	/// "start(direction=up); coin" gives ("start", ["direction=up"]) and then ("coin", []).
	/// Structural errors call handler with error = true, and parsing of the cell stops.
	/// </summary>
	private void ParseCSVCellData(string data, Action<string, List<string>, bool> handler) {
		bool params_opened = false;
		string obj_name = string.Empty;
		string current_param = string.Empty;
		List<string> current_params = new List<string> ();
		for (int i = 0; i < data.Length; i++) {
			var c = data [i];
			if (c == '(') {
				if (params_opened) {
					handler ("Unexpected '('", null, true);
					return;
				}
				if (obj_name == string.Empty) {
					handler ("Unexpected '(': obect name is missing", null, true);
					return;
				}
				params_opened = true;
				current_param = string.Empty;
				continue;
			}
			if (c == ')') {
				if (!params_opened) {
					handler ("Unexpected ')'", null, true);
					return;
				}
				if (current_param != string.Empty) {
					current_params.Add (current_param);
				}
				// The same list is cleared right after the call, so a handler must copy what it
				// needs, as ProcessCSVMapObjectParams does, and must not keep the list.
				handler (obj_name, current_params, false);
				params_opened = false;
				obj_name = string.Empty;
				current_param = string.Empty;
				current_params.Clear ();
				continue;
			}
			// Inside parentheses ';' ends a parameter, and empty parameters are skipped. Outside,
			// it ends a name-only object such as "a" in "a;b". After ')' the name is already
			// reset, so the ';' that follows does nothing.
			if (c == ';') {
				if (params_opened && current_param != string.Empty) {
					current_params.Add (current_param);
					current_param = string.Empty;
					continue;
				} else if (params_opened) {
					continue;
				} else if (obj_name != string.Empty) {
					handler (obj_name, current_params, false);
					obj_name = string.Empty;
					current_param = string.Empty;
					current_params.Clear ();
				}
			}
			// Whitespace is dropped everywhere, so "rock 1" reads as "rock1".
			if (Char.IsWhiteSpace (c)) {
				continue;
			}
			// Any character outside this set is dropped without an error.
			if (Char.IsLetterOrDigit (c) || c == '_' || c == '-' || c == '+' || c == '=' || c == '.') {
				if (!params_opened) {
					obj_name = obj_name + c;
				} else {
					current_param = current_param + c;
				}
			}
		}
		// An object left open at the end is reported. A trailing name without parentheses is
		// emitted here.
		if (params_opened) {			
			handler ("Unclosed params list", null, true);
		} else if (obj_name != string.Empty) {
			handler (obj_name, current_params, false);
		}
	}
	/// <summary>
	/// Coordinates x and y are map positions, while col and row are CSV positions, used only in
	/// error messages.
	/// </summary>
	private void ProcessCSVMapCellContents(string data, int x, int y, int col, int row) {
		if (data == null || data == string.Empty) {
			return;
		}
		Action<string, List<string>, bool> handler = (oname, oparams, error) => {
			if (error) {
				this.errors.Add (oname + " at [" + col + ", " + row + "]");		
			} else {
				AddObjectFromCSVMapCellContents(oname, oparams, x, y);
			}
		};
		ParseCSVCellData (data, handler);
	}

	/// <summary>
	/// Turns one parsed object into map state. rotate, scale, floor and hide_group are read for
	/// every object before the name is matched, though each branch uses only some of them.
	/// </summary>
	private void AddObjectFromCSVMapCellContents(string objectName, List<string> objectParams, int x, int y) {
		Dictionary<string, string> paramsdict = ProcessCSVMapObjectParams (objectParams);
		int angle = 0;
		if (paramsdict.ContainsKey ("rotate")) {
			// Only these four values are accepted; any other value leaves the angle at 0. 270 is
			// stored as -90.
			switch (paramsdict ["rotate"]) {
			case "90":
				angle = 90;
				break;
			case "-90":
				angle = -90;
				break;
			case "180":
				angle = 180;
				break;
			case "270":
				angle = -90;
				break;
			}
		}
		float scale = 1f;
		if (paramsdict.ContainsKey ("scale")) {
			string scaleValue = paramsdict ["scale"];
			// A bare "scale" key maps to null and keeps the scale at 1.
			if (scaleValue != null) {
				scale = (float)Convert.ToDouble(scaleValue, CultureInfo.InvariantCulture);
			}
		}
		// This local shadows the floor grid property for the rest of the method.
		int floor = 0;
		if (paramsdict.ContainsKey ("floor")) {
			floor = Convert.ToInt16(paramsdict ["floor"]);
		}
		int hgroup = 0;
		if (paramsdict.ContainsKey("hide_group")) {
			hgroup = Convert.ToInt16 (paramsdict ["hide_group"]);
		}
		//beginning of the level
		if (objectName == "start") {
			this.playerSpawnPoint = new MapPoint (x, y, floor);
			if (paramsdict.ContainsKey ("direction")) {
				this.playerSpawnDirection = MovementDirection.FromString (paramsdict ["direction"]);
			} else {
				this.playerSpawnDirection = MovementDirection.Right;
			}
			return;
		}
		//exit of the level
		if (objectName == "exit") {
			this.playerExitPoint = new MapPoint (x, y, floor);
			return;
		}
		//special objects
		if (objectName == "stairway") {
			PutConstructionObject (ConstructionObject.Stairway, x, y, floor, angle);
			return;
		}
		if (objectName == "arch_1") {
			PutConstructionObject (ConstructionObject.ArchDecor, x, y, floor, angle);
			return;
		}
		if (objectName == "lily") {
			PutConstructionObject (ConstructionObject.Lily, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "totem_1") {
			// A missing id throws KeyNotFoundException, and text that is not a number throws
			// FormatException; both are recorded. "totem_1(id)" maps id to null, which
			// Convert.ToInt32 turns into 0, giving "Invalid totem id 0".
			try {
				int id = Convert.ToInt32(paramsdict["id"]);
				if (id > 0) {					
					PutTotem (x, y, floor, angle, id);
				} else {
					this.errors.Add ("Invalid totem id " + id);
				}
			} catch (System.Collections.Generic.KeyNotFoundException) {
				this.errors.Add ("Totem without id attribute");
			} catch (FormatException) {
				this.errors.Add ("Totem id is not a number");
			}
			return;
		}
		if (objectName == "palm") {
			PutConstructionObject (ConstructionObject.Palm, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "palm_2") {
			PutConstructionObject (ConstructionObject.Palm_2, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "palm_3") {
			PutConstructionObject (ConstructionObject.Palm_3, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "alligator") {
			PutConstructionObject (ConstructionObject.Alligator, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "statue") {
			PutConstructionObject (ConstructionObject.Statue, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "jungle_head") {
			PutConstructionObject (ConstructionObject.JungleHead, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "fish_red") {
			PutConstructionObject (ConstructionObject.FishRed, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "fish_blue") {
			PutConstructionObject (ConstructionObject.FishBlue, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "fish_yellow") {
			PutConstructionObject (ConstructionObject.FishYellow, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "rock_corner") {
			PutConstructionObject (ConstructionObject.Rock_Corner, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "rock_end") {
			PutConstructionObject (ConstructionObject.Rock_End, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "rock_1") {
			PutConstructionObject (ConstructionObject.Rock_1, x, y, floor, angle, scale);
			return;
		}
		if (objectName == "rock_2") {
			PutConstructionObject (ConstructionObject.Rock_2, x, y, floor, angle, scale);
			return;
		}
		// Bosses ignore the scale parameter and always use 0.4.
		if (objectName == "boss") {
			PutConstructionObject (ConstructionObject.Boss, x, y, floor, angle, 0.4f);
			return;
		}
		//collectables
		if (objectName == "bamboo") {
			PutConstructionObject (ConstructionObject.Bamboo, x, y, floor, angle);
			return;
		}
		if (objectName == "bamboo_in_bush") {
			PutConstructionObject (ConstructionObject.BambooInBush, x, y, floor, angle);
			return;
		}
		if (objectName == "puddle") {
			PutConstructionObject (ConstructionObject.Puddle, x, y, floor, angle);
			return;
		}
		if (objectName == "stone") {
			PutConstructionObject (ConstructionObject.Stone, x, y, floor, angle, scale);
			return;
		}
		//obstacles
		if (objectName == "arch_in_bush") {
			PutConstructionObject (ConstructionObject.ArchInBush, x, y, floor, angle);
			return;
		}
		if (objectName == "arch") {
			PutConstructionObject (ConstructionObject.Arch, x, y, floor, angle);
			return;
		}
		if (objectName == "coin") {
			bool bottom = false;
			// Only the Down direction marks the coin as bottom; other or missing directions do
			// not.
			if (paramsdict.ContainsKey ("direction")) {
				MovementDirection direction = MovementDirection.FromString (paramsdict ["direction"]);
				if (direction == MovementDirection.Down) {
					bottom = true;
				}
			}
			PutCoin (x, y, floor, bottom);
			return;
		}
		if (objectName == "hole") {
			PutConstructionObject (ConstructionObject.Hole, x, y, floor, angle);
			return;
		}
		if (objectName == "spikes") {
			PutConstructionObject (ConstructionObject.Spikes, x, y, floor, angle);
			return;
		}
		if (objectName == "water") {
			PutConstructionObject (ConstructionObject.Water, x, y, floor, angle, scale);
			return;
		}
		// Without an id, this and the hide and button branches below fall through to the "Unknown
		// object name" error. The opened key opens the door whatever its value.
		if (objectName == "door" && paramsdict.ContainsKey("id")) {
			bool closed = true;
			if (paramsdict.ContainsKey ("opened")) {
				closed = false;
			}
			PutDoor (x, y, floor, angle, Convert.ToInt16 (paramsdict ["id"]), closed);
			return;
		}
		if (objectName == "hide" && paramsdict.ContainsKey ("group")) {
			PutHide (x, y, floor, Convert.ToInt16 (paramsdict ["group"]));
			return;
		}
		if (objectName == "button" && paramsdict.ContainsKey ("doorid")) {
			bool closing = false;
			if (paramsdict.ContainsKey ("action") && paramsdict ["action"] == "close") {
				closing = true;
			}
			PutDoorButton (x, y, floor, angle, Convert.ToInt16 (paramsdict ["doorid"]), closing);
			return;
		}
		if (objectName == "storm") {
			// A storm without a direction, or whose direction parses to None, is skipped without
			// an error. The distance defaults to 5.
			if (paramsdict.ContainsKey ("direction")) {
				MovementDirection direction = MovementDirection.FromString (paramsdict ["direction"]);
				int distance = 5;
				if (paramsdict.ContainsKey ("distance")) {
					distance = Convert.ToInt16 (paramsdict ["distance"]);
				}
				if (direction != MovementDirection.None) {
					PutStorm (x, y, floor, direction, distance);
				}
			}
			return;
		}
		//special blocks
		if (objectName == "tile_wood_1") {
			PutTile (FloorTileType.Wood, x, y, floor, hgroup);
			return;
		}
		if (objectName == "tile_bamboo_1") {
			PutTile (FloorTileType.Bamboo, x, y, floor, hgroup);
			return;
		}
		if (objectName == "tile_riff") {
			PutTile (FloorTileType.Riff, x, y, floor, hgroup);
			return;
		}
		if (objectName == "platform") {
			// A platform missing either direction key is skipped without an error.
			if (paramsdict.ContainsKey ("direction") && paramsdict.ContainsKey ("exit_direction")) {
				MovementDirection direction = MovementDirection.FromString (paramsdict ["direction"]);
				MovementDirection edirection = MovementDirection.FromString (paramsdict ["exit_direction"]);
				PutMagicPlatform (x, y, floor, direction, edirection);
			}
			return;
		}
		if (objectName == "rocks_entrance") {
			PutConstructionObject (ConstructionObject.RocksEntrance, x, y, floor, angle, scale);
			return;
		}
		//events
		if (objectName == "mode") {
			GameMode? mode = null;
			// If both keys are given, classic wins.
			if (paramsdict.ContainsKey("classic")) {
				mode = GameMode.ClassicRunner;
			} else if (paramsdict.ContainsKey("iso")) {
				mode = GameMode.IsometricRunner;
			}
			if (mode.HasValue) {
				this.gameModeSwitchEvents.Add (new GameModeSwitchEvent () { position = new MapPoint(x, y, floor), mode = mode.Value });
			}
			return;
		}
		//tutorial FTUX instructions
		if (objectName == "block") {
			// The gesture flags come from bare keys, for example "block(tap;left)".
			BlockGestures bg = new BlockGestures (GestureMaskFromParamsDict(paramsdict));
			PutInstruction (bg, x, y, floor);
			return;
		}
		if (objectName == "unblock") {
			UnblockGestures ug = new UnblockGestures (GestureMaskFromParamsDict(paramsdict));
			PutInstruction (ug, x, y, floor);
			return;
		}
		//tutorial events
		if (objectName == "tutorial") {			
			// A missing event key throws KeyNotFoundException. An unknown event or direction
			// throws NotSupportedException. Neither is caught, so both leave the constructor. The
			// stop value defaults to -1.
			TutorialEventType et = TutorialEventTypeFromString (paramsdict ["event"]);
			MovementDirection direction = MovementDirection.None;
			int stop = -1;
			if (paramsdict.ContainsKey ("direction")) {
				if (paramsdict ["direction"] == "up") {
					direction = MovementDirection.Up;
				} else if (paramsdict ["direction"] == "down") {
					direction = MovementDirection.Down;
				} else if (paramsdict ["direction"] == "left") {
					direction = MovementDirection.Left;
				} else if (paramsdict ["direction"] == "right") {
					direction = MovementDirection.Right;
				} else {
					throw new NotSupportedException ();
				}
			} 
			if (paramsdict.ContainsKey ("stop")) {
				stop = Convert.ToInt16 (paramsdict ["stop"]);
			}
			PutTutorialEvent (et, direction, stop, x, y, floor);
			return;
		}
		// Reached by any name that no branch above matched or accepted.
		this.errors.Add ("Unknown object name '" + objectName + "'");
	}

	/// <summary>
	/// "k=v" is split on '=' and only the first two parts are used, so "a=b=c" stores b. A key
	/// without '=' maps to null. If a key repeats, the last value wins.
	/// </summary>
	private Dictionary<string, string> ProcessCSVMapObjectParams(List<string> objectParams) {
		Dictionary<string, string> paramsdict = new Dictionary<string, string>();			
		foreach (string o in objectParams) {
			if (o.Contains ("=")) {
				string[] kv = o.Split ('=');
				paramsdict [kv [0].Trim ()] = kv [1].Trim ();
			} else {
				paramsdict [o.Trim ()] = null;
			}
		}
		return paramsdict;
	}

	/// <summary>
	/// Any other name throws NotSupportedException.
	/// </summary>
	private TutorialEventType TutorialEventTypeFromString(string evname) {
		if (evname == "turn") {
			return TutorialEventType.Turn;
		} else if (evname == "puddle") {
			return TutorialEventType.Puddle;
		} else if (evname == "breakthrough") {
			return TutorialEventType.Breakthrough;
		} else if (evname == "shoot") {
			return TutorialEventType.Shoot;
		} else if (evname == "jump") {
			return TutorialEventType.Jump;
		} else if (evname == "change_lane") {
			return TutorialEventType.ChangeLane;
		} else if (evname == "spikes") {
			return TutorialEventType.Spikes;
		} else if (evname == "arch") {
			return TutorialEventType.Arch;
		} else {
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// ORs one flag per recognised bare key. With none of them, the result is GesturesNone.
	/// </summary>
	private Gestures GestureMaskFromParamsDict(Dictionary<string, string> dict) {
		Gestures mask = Gestures.GesturesNone;
		if (dict.ContainsKey ("tap")) {
			mask = mask | Gestures.GestureTap;
		}
		if (dict.ContainsKey ("left")) {
			mask = mask | Gestures.GestureSwipeLeft;
		}
		if (dict.ContainsKey ("right")) {
			mask = mask | Gestures.GestureSwipeRight;
		}
		if (dict.ContainsKey ("back")) {
			mask = mask | Gestures.GestureSwipeBack;
		}
		if (dict.ContainsKey ("forward")) {
			mask = mask | Gestures.GestureSwipeForward;
		}
		return mask;
	}
	/// <summary>
	/// One event per cell; a later event in the same cell replaces the earlier one.
	/// </summary>
	private void PutTutorialEvent(TutorialEventType eventType, MovementDirection swipeDirection, int stop, int x, int y, int floor) {
		TutorialEvent evt = default(TutorialEvent);
		evt.type = eventType;
		evt.swipeDirection = swipeDirection;
		evt.position = new MapPoint(x, y, floor);
		evt.stopDistance = stop;
		this.tutorialEvents [x, y, floor] = evt;
	}
	public void PutTile(FloorTileType tile, int x, int y, int floor, int hideGroup) {
		// The lane id starts at 0, which marks the tile as not yet numbered for the lane fill in
		// the loader.
		this.floor [x, y, floor] = new FloorTile (tile, 0, hideGroup);
	}
	private void PutMagicPlatform(int x, int y, int floor, MovementDirection dir, MovementDirection edir) {
		this.floor [x, y, floor] = new MagicPlatform (0, dir, edir);
	}
	/// <summary>
	/// Replaces whatever construction was in the cell and returns the new one.
	/// </summary>
	public Construction PutConstructionObject(ConstructionObject type, int x, int y, int floor, int angle, float scale = 1f) {
		Construction c;
		this.constructions [x, y, floor] = c = new Construction (type, x, y, floor, angle, scale);
		return c;
	}
	public void PutCoin(int x, int y, int floor, bool bottom) {
		this.constructions [x, y, floor] = new Coin (x, y, floor, bottom);
	}
	/// <summary>
	/// Registers the totem by id and also stores it as the cell's construction.
	/// </summary>
	public void PutTotem(int x, int y, int floor, int angle, int id) {
		Totem t = new Totem (x, y, floor, angle, id);
		this.totems [id] = t;
		this.constructions [x, y, floor] = t;
	}
	private void PutDoor(int x, int y, int floor, int angle, int id, bool closed) {
		this.constructions [x, y, floor] = new Door (x, y, floor, angle, id, closed);
	}
	private void PutDoorButton(int x, int y, int floor, int angle, int doorId, bool closing) {
		// action=close gives a closing button. Any other or missing action gives an opening
		// button.
		if (closing) {
			this.constructions [x, y, floor] = new DoorClosingButton (x, y, floor, angle, doorId);
		} else {
			this.constructions [x, y, floor] = new DoorOpeningButton (x, y, floor, angle, doorId);
		}
	}
	private void PutStorm(int x, int y, int floor, MovementDirection direction, int distance) {
		this.constructions [x, y, floor] = new Storm (x, y, floor, direction, distance);
	}
	private void PutHide(int x, int y, int floor, int group) {
		this.constructions [x, y, floor] = new Hide (x, y, floor, group);
	}

	/// <summary>
	/// Unlike events, instructions add up: every instruction for a cell is kept, in parse order.
	/// </summary>
	private void PutInstruction(Instruction instruction, int x, int y, int floor) {
		if (this.instructions [x, y, floor] == null) {
			this.instructions [x, y, floor] = new List<Instruction> ();
		}
		this.instructions [x, y, floor].Add(instruction);
	}

	/// <summary>
	/// Unit steps on the grid. The components are whole numbers, so the int casts in
	/// findFireballPathWithDirection give exact offsets.
	/// </summary>
	public readonly static Vector2 movementNone = new Vector2( 0f,  0f);
	public readonly static Vector2 movementLeft = new Vector2(-1f,  0f);
	public readonly static Vector2 movementRight= new Vector2( 1f,  0f);
	public readonly static Vector2 movementDown = new Vector2( 0f, -1f);
	public readonly static Vector2 movementUp =   new Vector2( 0f,  1f);

	/// <summary>
	/// Steps from `from` while the next cell is inside sz and non-zero in map, and returns the last
	/// cell reached as a one-item list on floor 0. For example, from (2,3) moving right, with map
	/// values 1, 1, 0 at x = 3, 4, 5, the result is [(4,3)]. It returns null for no direction or
	/// when the first step is blocked.
	/// </summary>
	public static List<MapPoint> findFireballPathWithDirection(MapPoint from, Vector2 direction, int[,] map, MapSize sz) {
		if (direction == movementNone) {
			return null;
		}
		MapPoint p = from;
		MapPoint q = new MapPoint(p.x + (int)direction.x, p.y + (int)direction.y, 0);
		while (q.x >= 0 && q.y >= 0 && q.x < sz.width && q.y < sz.height) {
			if (map [q.x, q.y] == 0) {
				break;
			}
			p = q;
			q = new MapPoint(p.x + (int)direction.x, p.y + (int)direction.y, 0);
		}
		if (!p.Equals (from)) {		
			return new List<MapPoint> { p };
		}
		return null;
	}

	/// <summary>
	/// Walkable means a floor tile exists, whatever construction is on it. x and y are
	/// bounds-checked here, but floor is not.
	/// </summary>
	public bool IsWalkablePoint(MapPoint p) {
		if (p.x < 0 || p.y < 0) {
			return false;
		}		
		if (p.x >= this.size.width || p.y >= this.size.height) {
			return false;
		}
		if (this.floor [p.x, p.y, p.floor] == null) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns srcp itself when the step is blocked, so callers can detect a failed move by
	/// comparing the result to srcp.
	/// </summary>
	public MapPoint GetNextWalkablePoint(MapPoint srcp, MovementDirection d) {
		MapPoint p = srcp.Next(d, 1);
		if (IsWalkablePoint (p)) {
			return p;
		}
		return srcp;
	}

	public TutorialEvent? TutorialEventAtMapPoint(MapPoint p) {		
		return this.tutorialEvents [p.x, p.y, p.floor];
	}

	/// <summary>
	/// Linear scan that returns the first event at the point, or null.
	/// </summary>
	public GameModeSwitchEvent? GameModeSwitchEventAtMapPoint(MapPoint p) {
		foreach (GameModeSwitchEvent evt in this.gameModeSwitchEvents) {
			if (p == evt.position) {
				return evt;
			}
		}
		return null;
	}

	/// <summary>
	/// Moves the tile reference and empties the source, replacing anything already at the
	/// destination. The tile keeps its lane id.
	/// </summary>
	public void MoveFloorTile(MapPoint src, MapPoint dst) {
		this.floor [dst.x, dst.y, dst.floor] = this.floor [src.x, src.y, src.floor];
		this.floor [src.x, src.y, src.floor] = null;
	}

	/// <summary>
	/// Follows the platform's direction for at most 99 steps, starting with start itself. It
	/// returns the first point whose neighbour in the exit direction is walkable, or null. Points
	/// off the grid just fail the walkability test.
	/// </summary>
	public MapPoint? FindDestinationPointForPlatform(MapPoint start, MagicPlatform platform) {		
		MapPoint dst = start;
		int cnt = 100;
		while ((--cnt) > 0) {
			if (IsWalkablePoint (dst.Next (platform.directionOnExit, 1))) {
				return dst;
			}
			dst = dst.Next(platform.direction, 1);
		}
		return null;
	}

	/// <summary>
	/// Removes every tile whose hideGroup equals group, on all floors, and returns the cleared
	/// positions.
	/// </summary>
	public List<MapPoint> HideGroup(int group) {		
		List<MapPoint> removed = new List<MapPoint> ();
		for (int f = 0; f < this.size.floors; f++) {
			for (int y = 0; y < this.size.height; y++) {
				for (int x = 0; x < this.size.width; x++) {
					if (this.floor [x, y, f] != null && this.floor [x, y, f].hideGroup == group) {
						removed.Add (new MapPoint (x, y, f));
						this.floor [x, y, f] = null;
					}
				}
			}
		}
		return removed;
	}

	/// <summary>
	/// Lee wave search on x and y: cells start at -1, the source is 0, and each wave labels
	/// unvisited walkable neighbours with the next distance. The route is then traced back from the
	/// destination. The result starts with src, leaves out dst, and has as many points as the
	/// distance. It is null for src == dst or when dst is unreachable.
	/// </summary>
	public List<MapPoint> ShortestPath(MapPoint src, MapPoint dst) {
		if (src == dst) {
			return null;
		}
		int[,] field = new int[this.size.width, this.size.height];
		for (int h = 0; h < this.size.height; h++) {
			for (int w = 0; w < this.size.width; w++) {
				field [w, h] = -1;
			}
		}
		field[src.x, src.y] = 0;
		List<MapPoint> points = new List<MapPoint> ();
		points.Add (src);
		SpreadLeeWaves (field, points, dst, 1);
		if (field[dst.x, dst.y] == -1) {
			return null;
		}
		// For example, from (0,0) to (2,0) along a row, the labels are (1,0) = 1 and (2,0) = 2.
		// Tracing back adds (1,0) and then (0,0), and reversing gives [(0,0), (1,0)].
		List<MapPoint> path = new List<MapPoint> (field[dst.x, dst.y]);
		MapPoint p = dst;
		// At each step the first neighbour, checked in the order left, up, right, down, whose
		// label is one less is taken. Ties are therefore broken by that order.
		while (p != src) {
			MapPoint neighbour = p.Next(MovementDirection.Left, 1);
			if (IsWalkablePoint (neighbour) && field[neighbour.x, neighbour.y] == field[p.x, p.y]-1) {
				path.Add (neighbour);
				p = neighbour;
				continue;
			}
			neighbour = p.Next(MovementDirection.Up, 1);
			if (IsWalkablePoint (neighbour) && field[neighbour.x, neighbour.y] == field[p.x, p.y]-1) {
				path.Add (neighbour);
				p = neighbour;
				continue;
			}
			neighbour = p.Next(MovementDirection.Right, 1);
			if (IsWalkablePoint (neighbour) && field[neighbour.x, neighbour.y] == field[p.x, p.y]-1) {
				path.Add (neighbour);
				p = neighbour;
				continue;
			}
			neighbour = p.Next(MovementDirection.Down, 1);
			if (IsWalkablePoint (neighbour) && field[neighbour.x, neighbour.y] == field[p.x, p.y]-1) {
				path.Add (neighbour);
				p = neighbour;
				continue;
			}
		}
		path.Reverse ();
		return path;
	}

	/// <summary>
	/// Labels one wave per call and recurses with the next distance until a wave is empty or dst is
	/// labeled. Stopping early leaves some cells of the last wave unlabeled, which is harmless
	/// because backtracking only follows lower labels, and those are complete.
	/// </summary>
	private void SpreadLeeWaves(int[,] field, List<MapPoint> points, MapPoint dst, int d) {
		if (points.Count == 0) {
			return;
		}
		List<MapPoint> newPoints = new List<MapPoint>();
		foreach (MapPoint p in points) {
			MapPoint neighbour = p.Next(MovementDirection.Left, 1);
			if (IsWalkablePoint(neighbour) && field[neighbour.x, neighbour.y] == -1) {
				field [neighbour.x, neighbour.y] = d;
				// dst gets its label before the early return, so ShortestPath sees it as reached.
				if (neighbour == dst) {
					return;
				}
				newPoints.Add (neighbour);
			}
			neighbour = p.Next(MovementDirection.Up, 1);
			if (IsWalkablePoint(neighbour) && field[neighbour.x, neighbour.y] == -1) {
				field [neighbour.x, neighbour.y] = d;
				if (neighbour == dst) {
					return;
				}
				newPoints.Add (neighbour);
			}
			neighbour = p.Next(MovementDirection.Right, 1);
			if (IsWalkablePoint(neighbour) && field[neighbour.x, neighbour.y] == -1) {
				field [neighbour.x, neighbour.y] = d;
				if (neighbour == dst) {
					return;
				}
				newPoints.Add (neighbour);
			}
			neighbour = p.Next(MovementDirection.Down, 1);
			if (IsWalkablePoint(neighbour) && field[neighbour.x, neighbour.y] == -1) {
				field [neighbour.x, neighbour.y] = d;
				if (neighbour == dst) {
					return;
				}
				newPoints.Add (neighbour);
			}
		}
		SpreadLeeWaves (field, newPoints, dst, d + 1);
	}

	/// <summary>
	/// Starts at the player's spawn point and direction.
	/// </summary>
	public PathIterator GetPathIterator() {
		return this.GetPathIterator (playerSpawnPoint, playerSpawnDirection);
	}

	public PathIterator GetPathIterator(MapPoint from, MovementDirection direction) {
		return new PathIterator(from, direction, this);
	}
	/// <summary>
	/// Returns the cell's construction only if it is of ctype; otherwise it returns null.
	/// </summary>
	public Construction GetConstruction(MapPoint point, ConstructionObject ctype) {
		Construction c = this.constructions [point.x, point.y, point.floor];
		if (c != null && c.type == ctype) {
			return c;
		}
		return null;
	}
}
