/*
 * Runs one game session: it owns the 10×10 board of Cell objects, a tray of three pieces and the
 * score. Pieces call back through Block.IBlockListener: touch-down loads the shadow with the
 * piece's shape, moves show or hide the shadow, and a full drop lights the target squares, scores
 * one point per square, then marks and clears full rows and columns. Each time a piece leaves the
 * tray, the tray is refilled if empty, and half a second later the board is checked for any
 * possible move, ending the game if none is left. It also drives the settings, name entry and
 * leaderboard panels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BlockLayer : MonoBehaviour, EvmeTo.PKButton.IPKButtonListener, BInputField.IBInputFieldListener, Block.IBlockListener, GameOver.IGameOverListener, LeaderBoard.ILeaderBoardListener, SettingLayer.ISettingLayerListener {

	/// <summary>
	/// Preview piece reused on every drag; Init swaps in the dragged shape.
	/// </summary>
	public Block shadow;

	public GameObject cellPrefab;
	/// <summary>
	/// An active cell is an occupied square, so activeSelf is the board's occupancy state.
	/// </summary>
	public Cell[,] cells;
	public GameObject[] blockPrefabs;
	public Sprite[] blockSprites;

	/// <summary>
	/// Pieces still in the tray, counting down from 3 to 0.
	/// </summary>
	int Count;
	Block[] blocks;

	public EvmeTo.LabelGui scoreLabel;
	public EvmeTo.LabelGui bestLabel;

	int m_score;

	public GameOver gameOver;
	public SettingLayer settingLayer;
	public LeaderBoard leaderBoard;

	public BInputField bInputField;

	public EvmeTo.PKButton settingButton;
	
	void Awake(){
		// Writes back the stored values, or defaults, so later reads always find these keys.
		PlayerPrefs.SetInt("BEST", PlayerPrefs.GetInt("BEST", 0));
		PlayerPrefs.SetString("Name", PlayerPrefs.GetString("Name", string.Empty));
	}

	public AudioSource bgMusic;
	// Use this for initialization
	void Start () {

		BridgeHelper.setAdVisibility(true, true);

		bInputField.addInputFieldListener(this);
		if(PlayerPrefs.GetString("Name") == string.Empty){
			isFirst = true;
			bInputField.Show();
		}

		if(SettingLayer.isAudio)
			bgMusic.Play();

		settingLayer.setSettingLayerListener(this);
		settingButton.addPKButtonListener(this);
		gameOver.addGameOverListener(this);
		leaderBoard.addLeaderBoardListener(this);

		scoreLabel.setText("0");
		scoreLabel.Build();

		bestLabel.setText("" + PlayerPrefs.GetInt("BEST"));
		bestLabel.Build();

		blocks = new Block[3];

		// Every board cell is created once and hidden; placing and clearing only toggle active
		// state.
		cells = new Cell[10, 10];

		for (int i = 0; i < 10; i++) {
			for (int j = 0; j < 10; j++) {
				GameObject cellObject = Instantiate(cellPrefab) as GameObject;
				cellObject.transform.parent = transform;
				cellObject.transform.position = Block.MatrixToPosition(i, j);
				cells[i, j] = cellObject.GetComponent<Cell>();
				cellObject.SetActive(false);
			}
		}

		SpawnBlocks();
	}

	void SpawnBlocks(){
		SoundManager.PlaySound("appear");
		Count = 3;

		float[] firstPositions = new float[]{-2.4f, 0, 2.4f};

		for (int i = 0; i < 3; i++) {
			GameObject blockObject = Instantiate(blockPrefabs[Random.Range(0, blockPrefabs.Length)]) as GameObject;

			BoxCollider2D boxCollider = blockObject.GetComponent<BoxCollider2D>();

			// Spreads the three pieces at x = −2.4, 0 and 2.4, each shifted by half its collider's
			// x centre.
			blockObject.transform.position = new Vector3(firstPositions[i] - boxCollider.center.x / 2, blockObject.transform.position.y, blockObject.transform.position.z);

			Block block = blockObject.GetComponent<Block>();
			block.blockIndex = i;
			block.setBlockListener(this);
			block.setDrawable(blockSprites[Random.Range(0, blockSprites.Length)]);
			blocks[i] = block;
		}
	}
	
	public void Block_Move(Vector3 bPosition, bool isFull){
		if(isFull){
			shadow.gameObject.SetActive(true);
			shadow.transform.position = bPosition;
		}
		else
			shadow.gameObject.SetActive(false);
	}

	public void Block_TouchDown(Block block){
		shadow.Init(block.getMatrix());
	}

	public void Block_Up(Vector3 bPosition, bool isFull, List<BPoint> points, Sprite blockSprite){
		shadow.gameObject.SetActive(false);

		if(isFull){
			SoundManager.PlaySound("put1");
			// One point per placed square.
			m_score += points.Count;

			scoreLabel.setText("" + m_score);
			scoreLabel.Build();

			for (int i = 0; i < points.Count; i++) {
				BPoint b = points[i];
				cells[b.x, b.y].gameObject.SetActive(true);
				cells[b.x, b.y].setDrawable(blockSprite);
			}

			// Marking all lines before clearing lets a square on both a full row and a full column
			// be cleared once, and counted once.
			CheckEat();
			
			EatCells();
		}
		else{
		}
	}

	/// <summary>
	/// Only flags CanEat on every square of each full column and row; nothing is hidden until
	/// EatCells.
	/// </summary>
	void CheckEat(){
		// check columns


		for (int col = 0; col < 10; col++) {
			bool available = true;
			for (int row = 0; row < 10; row++) {
				available = available && cells[row, col].gameObject.activeSelf; 
				if(!available)
					break;
			}
			if(available)
				for (int row = 0; row < 10; row++)
					cells[row, col].CanEat = true;
		}

		// check rows
		for (int row = 0; row < 10; row++) {
			bool available = true;
			for (int col = 0; col < 10; col++) {
				available = available && cells[row , col].gameObject.activeSelf;
				if(!available)
					break;
			}
			if(available)
				for (int col = 0; col < 10; col++) 
					cells[row, col].CanEat = true;
		}
	}

	/// <summary>
	/// Clears and animates every flagged square, then adds a bonus of 10 · (cleared / 10)² with
	/// integer division. E.g. one row clears 10 squares: bonus 10; a crossing row and column clear
	/// 19: 19 / 10 = 1, bonus 10; two rows clear 20: bonus 40.
	/// </summary>
	void EatCells(){
		int eatsCount = 0;
		for (int row = 0; row < 10; row++) {
			for (int col = 0; col < 10; col++) {
				if(cells[row, col].CanEat){
					eatsCount++;
					cells[row, col].CanEat = false;
					cells[row, col].gameObject.SetActive(false);
					cells[row, col].Eat();
				}
			}
		}

		if(eatsCount > 0)
			SoundManager.PlaySound("erase");

		int bonusEat = eatsCount / 10;
		m_score += (10 * bonusEat * bonusEat);
		scoreLabel.setText("" + m_score);
		scoreLabel.Build();
	}

	/// <summary>
	/// True as soon as any tray piece fits with its first active cell on some empty square;
	/// occupied squares are skipped as starting points.
	/// </summary>
	bool CheckAddBlock(){
		
		for (int k = 0; k < blocks.Length; k++) {
			if(blocks[k] != null){
				for(int i = 0; i < 10; i++){
					for(int j = 0; j < 10; j++){
						if(!cells[i, j].gameObject.activeSelf && blocks[k].checkAddBlockIntoMatrix(i, j))
							return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Occupancy test used by the pieces; both indices must be 0–9.
	/// </summary>
	public bool Block_CheckHasCell(int imatrix, int jmatrix){
		if(cells[imatrix, jmatrix].gameObject.activeSelf)
			return true;
		return false;
	}

	/// <summary>
	/// The fit check waits 0.5 s in both branches, by which time a refilled tray's pieces have run
	/// Start and set their Count.
	/// </summary>
	public void Block_Removed(int blockIndex){
		Count--;
		blocks[blockIndex] = null;
		if(Count == 0){
			SpawnBlocks();
			StartCoroutine(CheckAddBlockAfterSpawn(0.5f));
		}
		else{
			StartCoroutine(CheckAddBlockAfterSpawn(0.5f));
		}
	}

	IEnumerator CheckAddBlockAfterSpawn(float delay){
		yield return new WaitForSeconds(delay);
		if(!CheckAddBlock())
			GameOver();
	}

	/// <summary>
	/// Saves a new best, flashes the remaining tray pieces and opens the game-over panel after 1.6
	/// s.
	/// </summary>
	void GameOver(){
		int best = PlayerPrefs.GetInt("BEST");
		if(best < m_score){
			PlayerPrefs.SetInt("BEST", m_score);
			PlayerPrefs.Save();
			best = m_score;
			SoundManager.PlaySound("newbest");
		}

		for(int i = 0; i < blocks.Length; i++){
			if(blocks[i] != null){
				blocks[i].GameOverEffect();
			}
		}

		StartCoroutine(showGameOver(1.6f, best));
	}

	IEnumerator showGameOver(float delay, int best){
		yield return new WaitForSeconds(delay);
		SoundManager.PlaySound("over");
		gameOver.show(m_score, best);

		BridgeHelper.setAdVisibility(false, true);
	}

	public void SettingLayer_Play(){
		settingLayer.gameObject.SetActive(false);
	}

	/// <summary>
	/// The only PKButton registered here is the settings button, so the index is not needed.
	/// </summary>
	public void PKButton_Clicked(int buttonIndex){
		BridgeHelper.setAdVisibility(false, true);
		settingLayer.show();
	}

	void Update(){
		// Back key closes the settings panel when it is open, otherwise quits.
		if(Input.GetKeyDown(KeyCode.Escape)){
			if(settingLayer.gameObject.activeSelf)
				settingLayer.gameObject.SetActive(false);
			else
				Application.Quit();
		}
	}

	public void SettingLayer_ChangeAudioSetting(bool isEnabled){
		if(isEnabled)
			bgMusic.Play();
		else{
			if(bgMusic.isPlaying)
				bgMusic.Pause();
		}
	}

	public void SettingLayer_ShowLeaderBoard(){
		// Random.Range(0, 100) yields 0–99 and only 0–29 pass, so the ad call runs on about 30% of
		// openings.
		if(Random.Range(0, 100) < 30)
			BridgeHelper.setAdVisibility(false, true);
		leaderBoard.Show();
	}

	public void GameOver_ShowLeaderBoard(){
		if(Random.Range(0, 100) < 30)
			BridgeHelper.setAdVisibility(false, true);
		leaderBoard.Show();
	}

	bool isFirst;

	/// <summary>
	/// Button 0 saves the typed name and refreshes an open leaderboard; button 1 assigns a random
	/// name from Player100 to Player1999, but only on first launch.
	/// </summary>
	public void BInputField_ButtonClicked(string text, int buttonIndex){
		if(buttonIndex == 0){
			PlayerPrefs.SetString("Name", text);
			PlayerPrefs.Save();
			if(leaderBoard.gameObject.activeSelf)
				leaderBoard.Show();
		}
		else if(buttonIndex == 1){
			if(isFirst){
				PlayerPrefs.SetString("Name", "Player" + Random.Range(100, 2000));
				PlayerPrefs.Save();
			}
		}
		// Answered once, the name is no longer the first-launch one.
		isFirst = false;
	}

	public void LeaderBoard_Rename(){
		bInputField.Show();
	}
}
