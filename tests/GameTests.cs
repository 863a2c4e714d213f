/*
 * Drives the game scene through xunit tests, checking board, score, saved preferences, panels and
 * the console output the game prints. The constructor resets every static the tests share (the
 * preferences file, audio flag, debug flag, quit flag, random seed, pointer) and then redirects
 * the console into a buffer that heard() drains. start() saves a name and best score, registers a
 * level builder that can narrow the spawned piece prefabs, loads the level and runs one frame. The
 * other helpers need start() to have run, since they read GameScreen.layer; they fill cells,
 * press, move and release the pointer, and type text.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using EvmeTo;
using Xunit;

// Through the GameScreen scene as the example builds it; the stand-ins' prints are read back.
public class GameTests {

	/// <summary>
	/// Collects everything printed to the console; heard() empties it, so each assertion sees only
	/// output since the previous call.
	/// </summary>
	StringWriter printed = new StringWriter();

	public GameTests(){
		// Each test gets its own deleted-on-start prefs file, so a saved name or best score never
		// carries into the next test.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "GameTests.prefs");
		File.Delete(PlayerPrefs.path);
		SettingLayer.isAudio = true;
		BridgeHelper.DEBUG = false;
		Application.hasQuit = false;
		// Replaces the shared generator with a seeded one, so piece choices and the generated
		// player name repeat from run to run.
		Random.seed = 1;
		GameScreen.pointer(0, 0, false);
		// Redirected last, so only output caused by the test itself is captured.
		System.Console.SetOut(printed);
	}

	// name null: no saved name; types: the piece prefabs the layer spawns.
	BlockLayer start(string name = "Ann", int best = 0, params int[] types){
		// A null name writes no Name key; because the file was deleted, the game then finds no
		// saved name.
		if(name != null)
			PlayerPrefs.SetString("Name", name);
		PlayerPrefs.SetInt("BEST", best);
		// types picks prefabs by index from the built array, so start("Ann", 0, 8) leaves only
		// prefab 8 to spawn, and an empty types keeps the full set.
		Application.levels["GameScreen"] = () => {
			GameScreen.build();
			if(types.Length > 0)
				GameScreen.layer.blockPrefabs = types.Select(t => GameScreen.layer.blockPrefabs[t]).ToArray();
		};
		Application.LoadLevel("GameScreen");
		// One frame lets the loaded scene start before its layer is handed back.
		Engine.frame();
		return GameScreen.layer;
	}

	string heard(){
		string text = printed.ToString();
		// Clearing the writer's builder empties the buffer without replacing the writer set as
		// console output.
		printed.GetStringBuilder().Clear();
		return text;
	}

	Block[] pieces(){
		// The shadow is itself a Block, so it is filtered out to leave only the playable pieces.
		return Object.FindObjectsOfType<Block>().Where(b => b != GameScreen.layer.shadow).ToArray();
	}

	/// <summary>
	/// A cell counts as filled when its object is active; e.g. (i, j) =&gt; i &lt; 2 &amp;&amp; j
	/// &gt; 0 fills rows 0 and 1 except column 0.
	/// </summary>
	void fill(System.Func<int, int, bool> filled){
		for(int i = 0; i < 10; i++)
			for(int j = 0; j < 10; j++)
				GameScreen.layer.cells[i, j].gameObject.SetActive(filled(i, j));
	}

	void drag(Block piece, int i, int j){
		// The press lands on the second active transform of the piece, then the pointer moves,
		// still held, to the point aim() gives for cell (i, j).
		Vector3 first = piece.GetComponentsInChildren<Transform>(false)[1].position, to = GameScreen.aim(piece, i, j);
		GameScreen.pointer(first.x, first.y, true);
		GameScreen.pointer(to.x, to.y, true);
	}

	void drop(Block piece, int i, int j){
		drag(piece, i, j);
		// Releases where drag left the pointer, read back from Input.mousePosition.
		GameScreen.pointer(Input.mousePosition.x, Input.mousePosition.y, false);
	}

	void type(string text){
		// The text is consumed on the next frame; "Anx\bn" ends up as "Ann" because the backspace
		// removes the x.
		Input.inputString = text;
		Engine.frame();
	}

	bool open(MonoBehaviour panel){
		return panel.gameObject.activeSelf;
	}

	// Only 3x3 pieces, and the board full but for a 3x3 hole and a diagonal: after one drop, none fits.
	BlockLayer endGame(){
		// Every cell is filled except the 3x3 hole at the corner and the cells where i + j == 9.
		// Dropping a 3x3 into the hole scores 9 without completing a row or column, since each has
		// a diagonal gap. Afterwards the only empty cells are diagonal ones, at most three in any
		// 3x3 window, so no piece fits. Best 5 is below 9, so a new best follows.
		BlockLayer layer = start("Ann", 5, 9);
		fill((i, j) => !(i < 3 && j < 3) && i + j != 9);
		drop(pieces()[0], 0, 0);
		Engine.wait(0.5f);
		return layer;
	}

	[Fact]
	public void startShowsAnEmptyBoardTheSavedBestAndThreeWaitingPieces(){
		// Waiting pieces sit 2.4 apart at half scale.
		BlockLayer layer = start("Ann", 42);
		string said = heard();
		Assert.Equal("0", layer.scoreLabel.getText());
		Assert.Equal("42", layer.bestLabel.getText());
		Assert.All(layer.cells.Cast<Cell>(), c => Assert.False(c.gameObject.activeSelf));
		Assert.Equal("-3.08 -0.68 1.72", string.Join(" ", pieces().Select(p => p.transform.position.x.ToString("0.00"))));
		Assert.All(pieces(), p => Assert.Equal(0.5f, p.transform.localScale.x));
		Assert.Contains("sound appear", said);
		Assert.Contains("activity setAdVisible(True, True)", said);
		Assert.Contains("play music", said);
	}

	[Fact]
	public void firstLaunchAsksForTheNameAndOkSavesIt(){
		BlockLayer layer = start(null);
		Assert.True(open(layer.bInputField));
		type("Anx\bn");
		GameScreen.tap("ok");
		Assert.Equal("Ann", PlayerPrefs.GetString("Name"));
		Assert.False(open(layer.bInputField));
	}

	[Fact]
	public void cancelGivesAPlayerNameALaterCancelKeepsItAndAnEmptyOkAsksAgain(){
		start(null);
		GameScreen.tap("cancel");
		string name = PlayerPrefs.GetString("Name");
		// A cancelled first launch saves "Player" followed by a number from 100 to 1999.
		Assert.InRange(int.Parse(name.Substring("Player".Length)), 100, 1999);
		GameScreen.tap("settings");
		GameScreen.tap("leaderboard");
		GameScreen.tap("rename");
		GameScreen.tap("cancel");
		Assert.Equal(name, PlayerPrefs.GetString("Name"));
		// An empty saved name counts as no name, and an ok with empty input leaves the name unset,
		// so the next start asks again.
		PlayerPrefs.SetString("Name", "");
		Assert.True(open(start(null).bInputField));
		GameScreen.tap("ok");
		Assert.True(open(start(null).bInputField));
	}

	[Fact]
	public void aDraggedPieceGrowsFollowsThePointerAndShadowsOnlyWhereItFits(){
		// Prefab 8 fills a 2x2 block (see the next test), so aiming it at (4, 4) covers the filled
		// cell (5, 5) and must hide the shadow.
		BlockLayer layer = start("Ann", 0, 8);
		layer.cells[5, 5].gameObject.SetActive(true);
		Block piece = pieces()[0];
		drag(piece, 0, 1);
		Assert.Equal(1f, piece.transform.localScale.x);
		// While dragged, the piece is lifted 1.4 above the pointer.
		Assert.Equal(Input.mousePosition.y + 1.4f, piece.transform.position.y, 3);
		Assert.True(layer.shadow.gameObject.activeSelf);
		Assert.Equal(Block.MatrixToPosition(0, 1), layer.shadow.transform.position);
		Vector3 over = GameScreen.aim(piece, 4, 4);
		GameScreen.pointer(over.x, over.y, true);
		Assert.False(layer.shadow.gameObject.activeSelf);
		// A point below the board must show no shadow.
		GameScreen.pointer(0, -4.5f, true);
		Assert.False(layer.shadow.gameObject.activeSelf);
	}

	[Fact]
	public void aDropThatFitsFillsAndScoresElseThePieceGoesBackToItsSlot(){
		BlockLayer layer = start("Ann", 0, 8);
		Block[] waiting = pieces();
		Vector3 slot = waiting[1].transform.position;
		drop(waiting[0], 0, 0);
		Assert.Contains("sound put1", heard());
		// The 2x2 drop at (0, 0) scores one point per placed cell: 4.
		Assert.Equal("4", layer.scoreLabel.getText());
		Assert.True(layer.cells[0, 0].gameObject.activeSelf && layer.cells[1, 1].gameObject.activeSelf);
		Assert.Equal(2, pieces().Length);
		// (1, 1) overlaps the piece just placed, so this drop fails and the piece returns to its
		// slot at half scale.
		drop(waiting[1], 1, 1);
		Assert.Contains("sound put2", heard());
		Assert.Equal(slot, waiting[1].transform.position);
		Assert.Equal(0.5f, waiting[1].transform.localScale.x);
	}

	[Fact]
	public void aDropOffTheBoardReturnsThePieceAsADropOnFilledCellsDoes(){
		start("Ann", 0, 8);
		Block piece = pieces()[0];
		Vector3 slot = piece.transform.position;
		GameScreen.pointer(slot.x, slot.y, true);
		GameScreen.pointer(4, 4, true);
		GameScreen.pointer(4, 4, false);
		Assert.Contains("sound put2", heard());
		Assert.Equal(slot, piece.transform.position);
		Assert.Equal(0.5f, piece.transform.localScale.x);
	}

	[Fact]
	public void fullRowsClearTogetherAndShrinkAwayForTheSquaredBonus(){
		BlockLayer layer = start("Ann", 0, 5);
		// Rows 0 and 1 lack only column 0, so the piece dropped at (0, 0) completes both at once:
		// 20 cells clear and the score becomes 42.
		fill((i, j) => i < 2 && j > 0);
		drop(pieces()[0], 0, 0);
		Assert.Contains("sound erase", heard());
		Assert.Equal("42", layer.scoreLabel.getText());
		// 0.1 s in, all 20 cleared cells are shrinking; by 0.4 s they are destroyed.
		Engine.wait(0.1f);
		Assert.Equal(20, Object.FindObjectsOfType<Cell>().Count(c => c.transform.localScale.x != 1));
		Engine.wait(0.3f);
		Assert.Empty(Object.FindObjectsOfType<Cell>());
	}

	[Fact]
	public void aCrossingRowAndColumnClearTogetherForABonusOfTen(){
		BlockLayer layer = start("Ann", 0, 0);
		// Fills row 0 and column 0 except (0, 0), so one single-cell drop completes both and the
		// score is 1 placed plus a bonus of 10.
		fill((i, j) => (i == 0) != (j == 0));
		drop(pieces()[0], 0, 0);
		Assert.Equal("11", layer.scoreLabel.getText());
		Assert.All(layer.cells.Cast<Cell>(), c => Assert.False(c.gameObject.activeSelf));
	}

	[Fact]
	public void threeNewPiecesComeWhenAllThreeArePlaced(){
		start("Ann", 0, 0);
		// Drains the start-up output so the check below sees only output from the first two drops.
		heard();
		drop(pieces()[0], 0, 0);
		drop(pieces()[0], 0, 1);
		Assert.DoesNotContain("appear", heard());
		drop(pieces()[0], 0, 2);
		Assert.Contains("sound appear", heard());
		Assert.Equal(3, pieces().Length);
	}

	[Fact]
	public void whenNoPieceFitsThePiecesBlinkTheBestIsSavedAndThePanelShows(){
		BlockLayer layer = endGame();
		Assert.Contains("sound newbest", heard());
		Assert.Equal(9, PlayerPrefs.GetInt("BEST"));
		// After the game ends, pieces lose their collider2D and show all 9 of their squares.
		Assert.All(pieces(), p => Assert.Null(p.gameObject.collider2D));
		Assert.All(pieces(), p => Assert.Equal(9, p.GetComponentsInChildren<Actor>(false).Length));
		Assert.False(open(layer.gameOver));
		// The panel is still hidden 0.5 s after the drop and shows after a further 1.6 s.
		Engine.wait(1.6f);
		Assert.True(open(layer.gameOver));
		Assert.Equal("9 9", layer.gameOver.scoreLabel.getText() + " " + layer.gameOver.bestLabel.getText());
		string said = heard();
		Assert.Contains("sound over", said);
		Assert.Contains("activity setAdVisible(False, True)", said);
	}

	[Fact]
	public void placesRunningOffTheEdgeDoNotCountSoTheGameEnds(){
		start("Ann", 0, 4);
		// After the drop the free cells in row 5 run up to column 9, so only a place reaching past
		// the board's edge could use them; the game must still end.
		fill((i, j) => !(i == 0 && j < 5) && i + j != 9 && !(i == 5 && j > 6));
		drop(pieces()[0], 0, 0);
		Engine.wait(0.5f);
		Assert.All(pieces(), p => Assert.Null(p.gameObject.collider2D));
	}

	[Fact]
	public void gameOverButtonsRateShareMoreQuitRankAndReplay(){
		BlockLayer layer = endGame();
		Engine.wait(2.7f);
		heard();
		foreach(string name in new string[]{ "rate", "share", "more", "quit" })
			GameScreen.tap(name);
		// The four taps must print their outputs in this order.
		Assert.Matches("blockmania.blast.puzzle\nactivity share[(][)]\nopen URL .*mania.blast\nquit", heard());
		GameScreen.tap("ranking");
		Assert.True(open(layer.leaderBoard));
		Assert.False(layer.gameOver.pkButtons[5].gameObject.activeSelf);
		GameScreen.tap("close");
		GameScreen.tap("replay");
		// Replay starts a new game at 0 and keeps the saved best of 9, read from GameScreen.layer
		// anew.
		Assert.Equal("0 9", GameScreen.layer.scoreLabel.getText() + " " + GameScreen.layer.bestLabel.getText());
	}

	[Fact]
	public void settingsOpenWithAnAdAudioTurnsSoundOffAndOnAndLeaderboardOpens(){
		BlockLayer layer = start();
		heard();
		GameScreen.tap("settings");
		Assert.True(open(layer.settingLayer));
		Assert.Contains("activity setAdVisible(False, True)", heard());
		GameScreen.tap("audio");
		Assert.Contains("pause music", heard());
		GameScreen.tap("play");
		Assert.False(open(layer.settingLayer));
		Vector3 slot = pieces()[0].transform.position;
		// With audio off, picking up and releasing a piece in its slot must print no sound.
		GameScreen.pointer(slot.x, slot.y, true);
		GameScreen.pointer(slot.x, slot.y, false);
		Assert.DoesNotContain("sound", heard());
		GameScreen.tap("settings");
		GameScreen.tap("audio");
		Assert.Contains("play music", heard());
		GameScreen.tap("leaderboard");
		Assert.True(open(layer.leaderBoard));
	}

	[Fact]
	public void theLeaderboardShowsNameAndBestRenamesAndCloses(){
		BlockLayer layer = start("Ann", 7);
		GameScreen.tap("settings");
		GameScreen.tap("leaderboard");
		HiScore row = layer.leaderBoard.hiScore;
		Assert.Equal("Ann 7", row.nameLabel.getText() + " " + row.scoreLabel.getText());
		GameScreen.tap("rename");
		type("Bob");
		GameScreen.tap("ok");
		Assert.Equal("Bob", PlayerPrefs.GetString("Name"));
		Assert.Equal("Bob", row.nameLabel.getText());
		GameScreen.tap("close");
		Assert.False(open(layer.leaderBoard));
	}

	[Fact]
	public void escapeClosesTheSettingsElseQuits(){
		BlockLayer layer = start();
		GameScreen.tap("settings");
		for(int k = 0; k < 2; k++){
			Assert.False(Application.hasQuit);
			Input.keysDown.Add(KeyCode.Escape);
			Engine.frame();
			Assert.False(open(layer.settingLayer));
		}
		Assert.True(Application.hasQuit);
	}

	[Fact]
	public void theCreaterBuildsTheTypedPieceAndRandomOnesOfThoseBuilt(){
		BlockLayer layer = start();
		// The new creater borrows its blast, prefab and sprites from the scene's one; type 9
		// builds a piece, then CreateBlockRandom adds random ones from those built.
		BlockBlastCreater creater = new GameObject("creater").AddComponent<BlockBlastCreater>();
		creater.blockBlast = GameScreen.creater.blockBlast;
		creater.blockPrefab = GameScreen.creater.blockPrefab;
		creater.blockSprites = GameScreen.creater.blockSprites;
		creater.type = 9;
		creater.Build();
		creater.CreateBlockRandom(layer);
		// The three waiting pieces come first, so Skip(3) leaves the created ones; each has 10
		// transforms, the root and 9 squares.
		Block[] made = pieces().Skip(3).ToArray();
		Assert.All(made, b => Assert.Equal(10, b.GetComponentsInChildren<Transform>(false).Length));
		Assert.Contains(made[1].GetComponentsInChildren<SpriteRenderer>(false)[0].sprite, creater.blockSprites);
		drop(made[1], 5, 5);
		Assert.Equal("9", layer.scoreLabel.getText());
	}

	[Fact]
	public void debugSkipsTheAdCalls(){
		// With debug on, opening settings must print no ad call.
		BridgeHelper.DEBUG = true;
		start();
		GameScreen.tap("settings");
		Assert.DoesNotContain("setAdVisible", heard());
	}
}
