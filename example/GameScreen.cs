/*
 * Builds the GameScreen scene in code and lets a host drive it and read it as text. register maps
 * the scene name to build. build makes the prefab assets, pulls them out of the live scene with
 * Engine.keepOut and collects one piece prefab per BlockBlastCreater type. It then wires a
 * BlockLayer to its labels, buttons and four panels, keeping the layer and the creator in static
 * fields. pointer and tap step frames with pointer input, while screen and aim read layer, so they
 * need build to have run.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using EvmeTo;

/// <summary>
/// The host's part: builds the GameScreen scene and its assets in code, as Unity would load them
/// from scene and prefab files. Sprites and sound clips are blank placeholders.
/// </summary>
public class GameScreen {

	public static BlockLayer layer;
	public static BlockBlastCreater creater;

	public static void register(){
		Application.levels["GameScreen"] = build;
	}

	public static void build(){
		Sprite[] sprites = { new Sprite{ name = "red" }, new Sprite{ name = "green" }, new Sprite{ name = "blue" } };
		foreach(string sound in new string[]{ "appear", "put1", "put2", "erase", "newbest", "over" })
			Resources.assets[sound] = new AudioClip{ name = sound };

		GameObject cell = make("Cell", null, 0, 0, 0);
		cell.AddComponent<SpriteRenderer>();
		cell.AddComponent<Cell>();
		// Once out of the scene it serves only as a prefab, and neither the frame loop nor object
		// searches reach it.
		Engine.keepOut(cell);
		Resources.assets["Cell"] = cell;

		// The pieces are made as the author made them: one per definition, from the 4x5 block.
		GameObject blockPrefab = block("Block", 0.5f, true).gameObject;
		Engine.keepOut(blockPrefab);
		creater = new GameObject("BlockBlastCreater").AddComponent<BlockBlastCreater>();
		Engine.keepOut(creater.gameObject);
		// File.ReadAllText throws if BlockBlast.xml is not beside the executable, which ends build
		// here.
		creater.blockBlast = new TextAsset{ text = System.IO.File.ReadAllText(System.AppContext.BaseDirectory + "BlockBlast.xml") };
		creater.blockPrefab = blockPrefab;
		creater.blockSprites = sprites;
		List<GameObject> pieces = new List<GameObject>();
		// Each pass builds one type and moves the first active Block found out of the scene, so
		// the next search sees only new ones. The loop stops at the first type that leaves none:
		// if types 0 to 2 build pieces, pieces holds three and type ends at 3.
		for(creater.type = 0; ; creater.type++){
			creater.Build();
			Block[] built = Object.FindObjectsOfType<Block>();
			if(built.Length == 0)
				break;
			Engine.keepOut(built[0].gameObject);
			pieces.Add(built[0].gameObject);
		}

		layer = make("BlockLayer", null, 0, 0, 0).AddComponent<BlockLayer>();
		// The shadow is made after the loop, so that search never finds it, and it has no
		// collider, so the pointer never hits it.
		layer.shadow = block("Shadow", 1, false);
		layer.shadow.gameObject.SetActive(false);
		layer.cellPrefab = cell;
		layer.blockPrefabs = pieces.ToArray();
		layer.blockSprites = sprites;
		layer.scoreLabel = label("score", null, -2, 4.6f);
		layer.bestLabel = label("best", null, 0, 4.6f);
		layer.settingButton = button("settings", null, 2.6f, 4.6f);
		layer.bgMusic = make("Music", null, 0, 0, 0).AddComponent<AudioSource>();
		layer.bgMusic.clip = new AudioClip{ name = "music" };

		// Panels take the pointer while open: the name dialog nearest, then the leaderboard.
		GameObject panel = make("GameOver", null, 0, 0, -1);
		layer.gameOver = panel.AddComponent<GameOver>();
		GameObject board = make("board", panel, 0, -10, 0);
		layer.gameOver.scoreLabel = label("score", board, 0, 2.5f);
		layer.gameOver.bestLabel = label("best", board, 0, 1.5f);
		// All six start on one spot at (0, -10) and share one z, so while they overlap a press
		// there goes to the active one made last.
		layer.gameOver.pkButtons = buttons(panel, new string[]{ "replay", "ranking", "rate", "quit", "share", "more" }, 0, -10, 0, 0);
		layer.gameOver.pkButtons[5].transform.localPosition = new Vector3(0, -4, 0);
		// Zero x and y scale shrink its box to a point, so only a pointer exactly on its position,
		// as tap gives, hits it.
		layer.gameOver.pkButtons[5].transform.localScale = new Vector3(0, 0, 1);
		layer.gameOver.actors = new Actor[7];
		layer.gameOver.actors[0] = board.AddComponent<Actor>();
		for(int i = 0; i < 6; i++)
			layer.gameOver.actors[i + 1] = layer.gameOver.pkButtons[i].gameObject.AddComponent<Actor>();

		panel = make("SettingLayer", null, 0, 0, -1);
		layer.settingLayer = panel.AddComponent<SettingLayer>();
		layer.settingLayer.pkButtons = buttons(panel, new string[]{ "play", "audio", "leaderboard" }, 0, 1, 0, -1);

		panel = make("LeaderBoard", null, 0, 0, -2);
		layer.leaderBoard = panel.AddComponent<LeaderBoard>();
		layer.leaderBoard.hiScore = panel.AddComponent<HiScore>();
		layer.leaderBoard.hiScore.sttLabel = label("rank", panel, -2, 1);
		layer.leaderBoard.hiScore.nameLabel = label("name", panel, 0, 1);
		layer.leaderBoard.hiScore.scoreLabel = label("best", panel, 2, 1);
		layer.leaderBoard.pkButtons = buttons(panel, new string[]{ "rename", "close" }, -1.2f, -1, 2.4f, 0);

		panel = make("BInputField", null, 0, 0, -3);
		layer.bInputField = panel.AddComponent<BInputField>();
		layer.bInputField.textLabel = label("name", panel, 0, 1);
		layer.bInputField.pkButtons = buttons(panel, new string[]{ "ok", "cancel" }, -1.2f, -1, 2.4f, 0);

		foreach(GameObject g in new GameObject[]{ layer.gameOver.gameObject, layer.settingLayer.gameObject, layer.leaderBoard.gameObject, layer.bInputField.gameObject }){
			// The 20 by 20 box catches presses anywhere over an open panel, so nothing with a
			// larger z behind it is hit. Its buttons share the panel's z but are made later, and a
			// z tie goes to the later object, so they still take their own presses.
			g.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
			g.SetActive(false);
		}
	}

	// One frame with the pointer at (x, y), held or not.
	public static void pointer(float x, float y, bool held){
		// The engine compares held with the previous frame's state, so successive calls give
		// press, drag and release.
		Input.mousePosition = new Vector3(x, y, 0);
		Input.mouseHeld = held;
		Engine.frame();
	}

	// Press and release at the centre of the named active button.
	public static void tap(string name){
		// Inactive buttons are not found, so a button on a hidden panel only prints a message; of
		// several with the same name, the last one found wins.
		PKButton found = null;
		foreach(PKButton b in Object.FindObjectsOfType<PKButton>())
			if(b.gameObject.name == name)
				found = b;
		if(found == null){
			System.Console.WriteLine("no button " + name);
			return;
		}
		// The button is pressed on the first frame and released on the second at the same point; a
		// collider with a smaller z over that point takes the press instead.
		for(int k = 0; k < 2; k++)
			pointer(found.transform.position.x, found.transform.position.y, k == 0);
	}

	// What the screen shows: labels, the board (# filled, + shadow), the pieces and open panels.
	public static string screen(){
		StringBuilder s = new StringBuilder("score " + layer.scoreLabel.getText() + "  best " + layer.bestLabel.getText() + "\n");
		bool[,] shadow = new bool[10, 10];
		if(layer.shadow.gameObject.activeSelf)
			foreach(Transform t in layer.shadow.GetComponentsInChildren<Transform>(false)){
				// Inverts a 0.68 grid from (B_LEFT, B_TOP): a cell at x = B_LEFT + 1.36, y = B_TOP
				// - 0.68 gives row 1, column 2. Rounding absorbs float error, and the root
				// transform and points off the 10x10 board are skipped.
				int i = Mathf.RoundToInt((Block.B_TOP - t.position.y) / 0.68f), j = Mathf.RoundToInt((t.position.x - Block.B_LEFT) / 0.68f);
				if(t != layer.shadow.transform && i >= 0 && i <= 9 && j >= 0 && j <= 9)
					shadow[i, j] = true;
			}
		for(int i = 0; i < 10; i++){
			for(int j = 0; j < 10; j++)
				s.Append(layer.cells[i, j].gameObject.activeSelf ? '#' : shadow[i, j] ? '+' : '.');
			s.Append('\n');
		}
		foreach(Block b in Object.FindObjectsOfType<Block>()){
			if(b == layer.shadow)
				continue;
			int[,] matrix = b.getMatrix();
			// Index 0 is the block's own transform, so [1] is its first active cell; offset is
			// exactly the shift that aim adds to a board cell's position.
			Vector3 first = b.GetComponentsInChildren<Transform>(false)[1].position, offset = aim(b, 0, 0) - Block.MatrixToPosition(0, 0);
			s.Append("piece: press " + number(first.x) + " " + number(first.y) + "  aim " + number(offset.x) + " " + number(offset.y) + "\n");
			for(int i = 0; i < Block.rows; i++){
				string row = "  ";
				for(int j = 0; j < Block.cols; j++)
					row += matrix[i, j] == 1 ? '#' : ' ';
				// Blank matrix rows are skipped and trailing blanks cut, so only the shape prints.
				if(row.Trim().Length > 0)
					s.Append(row.TrimEnd() + "\n");
			}
		}
		foreach(MonoBehaviour panel in new MonoBehaviour[]{ layer.gameOver, layer.settingLayer, layer.leaderBoard, layer.bInputField }){
			if(!panel.gameObject.activeSelf)
				continue;
			s.Append("[" + panel.gameObject.name + "]");
			foreach(LabelGui l in panel.GetComponentsInChildren<LabelGui>(true))
				s.Append(" " + l.gameObject.name + ": " + l.getText());
			s.Append(" | buttons:");
			foreach(PKButton b in panel.GetComponentsInChildren<PKButton>(false))
				s.Append(" " + b.gameObject.name);
			s.Append('\n');
		}
		return s.ToString();
	}

	// Where to hold a dragged piece so that its first cell lies on board cell (i, j).
	public static Vector3 aim(Block b, int i, int j){
		Vector3 first = b.GetComponentsInChildren<Transform>(false)[1].localPosition;
		// The shift is (1.36 - first.x, -1.4 - first.y), taken from the first cell's local
		// position; a first cell at local (0.68, 0) adds (0.68, -1.4) to the board cell's
		// position.
		return Block.MatrixToPosition(i, j) + new Vector3(0.68f * 2 - first.x, -1.4f - first.y, 0);
	}

	static string number(float value){
		// This gives a point separator whatever the locale, so printed numbers can be typed back
		// into Program, which parses with the same culture.
		return value.ToString("0.00", CultureInfo.InvariantCulture);
	}

	static GameObject make(string name, GameObject parent, float x, float y, float z){
		GameObject g = new GameObject(name);
		if(parent != null)
			g.transform.parent = parent.transform;
		g.transform.localPosition = new Vector3(x, y, z);
		return g;
	}

	// Waiting below the board at half scale; child (i, j) of the 4x5 grid at (0.68 j, -0.68 i).
	static Block block(string name, float scale, bool collider){
		GameObject root = make(name, null, 0, -3.4f, 0);
		root.transform.localScale = new Vector3(scale, scale, 1);
		Block b = root.AddComponent<Block>();
		if(collider){
			BoxCollider2D box = root.AddComponent<BoxCollider2D>();
			// The fixed centre (1.36, -1.02) is the middle of columns 0 to 4 and rows 0 to 3 at
			// 0.68 spacing, so the box frames the cells for a grid of 4 rows by 5 columns.
			box.center = new Vector2(0.68f * 2, -0.68f * 1.5f);
			box.size = new Vector2(0.68f * Block.cols, 0.68f * Block.rows);
		}
		for(int i = 0; i < Block.rows; i++)
			for(int j = 0; j < Block.cols; j++)
				make("cell", root, 0.68f * j, -0.68f * i, 0).AddComponent<SpriteRenderer>().sprite = new Sprite();
		return b;
	}

	static LabelGui label(string name, GameObject parent, float x, float y){
		return make(name, parent, x, y, 0).AddComponent<LabelGui>();
	}

	static PKButton button(string name, GameObject parent, float x, float y){
		GameObject g = make(name, parent, x, y, 0);
		g.AddComponent<BoxCollider2D>().size = new Vector2(1.1f, 0.8f);
		return g.AddComponent<PKButton>();
	}

	// Buttons in their index order, each (dx, dy) on from the one before.
	static PKButton[] buttons(GameObject parent, string[] names, float x, float y, float dx, float dy){
		PKButton[] made = new PKButton[names.Length];
		for(int i = 0; i < names.Length; i++)
			made[i] = button(names[i], parent, x + dx * i, y + dy * i);
		return made;
	}
}
