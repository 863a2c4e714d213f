/*
 * Draggable puzzle piece made of a 4×5 grid of child cells, placed onto a 10×10 board whose cell
 * (i, j) sits at world x = B_LEFT + 0.68·j, y = B_TOP − 0.68·i. Start or Init sets matrix to 1 for
 * each active child and fixes anchor. The mouse handlers drag the piece, map each active cell's
 * world position back to a board row and column, and ask the listener whether that square is
 * occupied. A drop succeeds only when every filled cell lands on a free board square; the listener
 * then gets those squares, and the piece destroys itself and reports its tray index.
 */
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour {

	/// <summary>
	/// Shape grid size; child transforms are read at index i * cols + j + 1, so the prefab needs at
	/// least rows * cols children below the root.
	/// </summary>
	public const int rows = 4;
	public const int cols = 5;
	/// <summary>
	/// World y of board row 0 and world x of board column 0; each later row or column is 0.68 units
	/// further down or right.
	/// </summary>
	public const float B_TOP = 3.7f;
	public const float B_LEFT = -3.06f;

	/// <summary>
	/// Resting spot captured in Start; a rejected drop puts the piece back here.
	/// </summary>
	Vector3 position;
	/// <summary>
	/// Last pointer point in world space, refreshed on each drag frame.
	/// </summary>
	Vector3 touchDown;

	Transform anchor;

	int[,] matrix;

	/// <summary>
	/// Incremented in Start once per active child; every fit test compares its count of free
	/// landing squares against this.
	/// </summary>
	public int Count{get;set;}

	/// <summary>
	/// Slot in the owner's three-piece tray, handed back through Block_Removed.
	/// </summary>
	public int blockIndex{get;set;}

	IBlockListener blockListener;

	public void setBlockListener(IBlockListener blockListener){
		this.blockListener = blockListener;
	}

	// Use this for initialization
	void Start () {

		position = transform.position;

		// Index 0 is this object's own transform, so cell (i, j) is child i * cols + j + 1;
		// passing true includes inactive children.
		Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);

		matrix = new int[rows, cols];

		bool hasAnchor = false;

		for (int i = 0; i < rows; i++) {
			for(int j = 0; j < cols; j++){
				if(transforms[i * cols + j + 1].gameObject.activeSelf){
					if(hasAnchor == false){
						hasAnchor = true;
						// anchor is the first active cell; its board position is used to snap the
						// whole piece.
						anchor = transforms[i * cols + j + 1];
					}
					matrix[i, j] = 1;
					Count++;
				}
				else{
					matrix[i,j] = 0;
				}
			}
		}
	}

	public void setMatrix(int[,] matrix){
		this.matrix = matrix;
	}

	public int[,] getMatrix(){
		return matrix;
	}

	/// <summary>
	/// Replaces matrix and shows exactly the children whose entry is 1, hiding the rest; Count is
	/// not changed here.
	/// </summary>
	public void Init(int[,] matrix){
		this.matrix = matrix;

		Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);
		
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < cols; j++) {
				if(matrix[i, j] == 1){
					// Here anchor ends as the last active cell, not the first as in Start.
					anchor = transforms[i * cols + j + 1];
					transforms[i * cols + j + 1].gameObject.SetActive(true);
				}
				else{
					transforms[i * cols + j + 1].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Gives every child from index 1 on the same sprite, so each child needs a SpriteRenderer.
	/// </summary>
	public void setDrawable(Sprite sprite){
		Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);

		for (int i = 1; i < transforms.Length; i++) {
			transforms[i].gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
		}
	}

	float boxCenterX;

	/// <summary>
	/// Keeps the collider's x offset for dragging, restores full scale from the 0.5 tray scale and
	/// tells the listener a drag began.
	/// </summary>
	void OnMouseDown(){
		boxCenterX = gameObject.GetComponent<BoxCollider2D>().center.x;
		touchDown = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		transform.localScale = new Vector3(1, 1, 1);
		if(blockListener != null)
			blockListener.Block_TouchDown(this);
	}

	void OnMouseDrag () {
		Vector3 currentPos= Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Vector3 move = currentPos - touchDown;
		touchDown = currentPos;
		transform.position += new Vector3(move.x, move.y, 0);

		// Replaces the step above: the piece is set straight at the pointer, shifted left by the
		// collider centre and raised 1.4 units so it sits above the finger.
		transform.position = new Vector3(currentPos.x - boxCenterX, currentPos.y + 1.4f, transform.position.z);

		// Board row and column nearest the anchor, found by rounding its distance from B_TOP and
		// B_LEFT in 0.68 steps; e.g. anchor y = 3.7 − 1.36 = 2.34 gives i = round(2.0) = 2.
		int i = Mathf.RoundToInt((B_TOP - anchor.position.y) / 0.68f);
		int j = Mathf.RoundToInt((anchor.position.x - B_LEFT) / 0.68f);
		if(i >= 0 && i <= 9 && j >= 0 && j <= 9){
			int freeCells = 0;

			Transform[] largeTransforms = transform.GetComponentsInChildren<Transform>(true);
			for (int m = 0; m < rows; m++) {
				for(int n = 0; n < cols; n++){
					if(largeTransforms[m * cols + n + 1].gameObject.activeSelf){
						
						Transform cellTransform = largeTransforms[m * cols + n + 1];
						
						// Same rounding for each cell; a cell off the board is not counted, so any
						// overhang leaves freeCells below Count.
						int u = Mathf.RoundToInt((B_TOP - cellTransform.position.y) / 0.68f);
						int v = Mathf.RoundToInt((cellTransform.position.x - B_LEFT) / 0.68f);
						
						if(u >= 0 && u <= 9 && v >= 0 && v <= 9){
							// freeCells counts cells that land on free board cells; the drop is valid
							// only when every filled cell does, i.e. freeCells == Count.
							if(!blockListener.Block_CheckHasCell(u, v))
								freeCells++;
						}
					}
				}
			}
			
			// Shadow target: the piece position moved by the gap between the anchor and the
			// snapped board point of (i, j), so the whole piece lines up with the grid.
			if(blockListener != null)
				blockListener.Block_Move(transform.position - anchor.position + MatrixToPosition(i, j), freeCells == Count);
		}
		else{
			// Anchor off the board: the listener hides the shadow.
			if(blockListener != null)
				blockListener.Block_Move(Vector3.zero, false);
		}
	}

	/// <summary>
	/// Repeats the drag's fit test at release and also collects the free squares hit, which become
	/// the points the listener fills.
	/// </summary>
	void OnMouseUp(){
		int i = Mathf.RoundToInt((B_TOP - anchor.position.y) / 0.68f);
		int j = Mathf.RoundToInt((anchor.position.x - B_LEFT) / 0.68f);
		if(i >= 0 && i <= 9 && j >= 0 && j <= 9){
			List<BPoint> points = new List<BPoint>();

			int freeCells = 0;

			Transform[] largeTransforms = transform.GetComponentsInChildren<Transform>(true);
			for (int m = 0; m < rows; m++) {
				for(int n = 0; n < cols; n++){
					if(largeTransforms[m * cols + n + 1].gameObject.activeSelf){

						Transform cellTransform = largeTransforms[m * cols + n + 1];

						int u = Mathf.RoundToInt((B_TOP - cellTransform.position.y) / 0.68f);
						int v = Mathf.RoundToInt((cellTransform.position.x - B_LEFT) / 0.68f);

						if(u >= 0 && u <= 9 && v >= 0 && v <= 9){
							if(!blockListener.Block_CheckHasCell(u, v)){
								freeCells++;
								points.Add(new BPoint(u, v));
							}
						}
					}
				}
			}

			// Full fit: the listener receives the snapped position, the squares and the first
			// child's sprite, then the piece is destroyed and its tray slot reported empty.
			if(freeCells == Count){
				if(blockListener != null)
					blockListener.Block_Up(transform.position - anchor.position + MatrixToPosition(i, j), true, points, largeTransforms[1].gameObject.GetComponent<SpriteRenderer>().sprite);
				
				// Destroy takes effect at the end of the frame, so the Block_Removed call below
				// still runs.
				Destroy(gameObject);

				if(blockListener != null)
					blockListener.Block_Removed(blockIndex);
			}
			else{
				// Partial fit: back to the tray spot at half scale.
				SoundManager.PlaySound("put2");
				transform.position = position;
				transform.localScale = new Vector3(0.5f, 0.5f, 1);
			}
		}
		else{
			// Anchor off the board: the same return, plus a Block_Up with isFull false so the
			// listener hides the shadow.
			SoundManager.PlaySound("put2");
			transform.position = position;
			transform.localScale = new Vector3(0.5f, 0.5f, 1);
			if(blockListener != null)
				blockListener.Block_Up(Vector3.zero, false, null, null);
		}
	}

	/// <summary>
	/// Tests, without moving the piece, whether it fits with its first active child on board square
	/// (imatrix, jmatrix): each active child's local offset from that first child is added to the
	/// square's world point and rounded back to a row and column. E.g. a child whose local position
	/// is 0.68 right of the first, tested at (2, 3), maps to (2, 4).
	/// </summary>
	public bool checkAddBlockIntoMatrix(int imatrix, int jmatrix){
		int freeCells = 0;

		Vector3 original = Vector3.zero; // the first active cell's local position

		Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);
		for (int i = 1; i < transforms.Length; i++) {
			if(transforms[i].gameObject.activeSelf){
				original = transforms[i].localPosition;
				break;
			}
		}
		
		Vector3 anchorPosition = MatrixToPosition(imatrix, jmatrix);
		
		for (int i = 1; i < transforms.Length; i++) {
			if(transforms[i].gameObject.activeSelf){
				Vector3 changeVector = transforms[i].localPosition - original;
				Vector3 cellPosition = anchorPosition + changeVector;
				
				int i2 = Mathf.RoundToInt((B_TOP - cellPosition.y) / 0.68f);
				int j2 = Mathf.RoundToInt((cellPosition.x - B_LEFT) / 0.68f);
				
				if(i2 >= 0 && i2 <= 9 && j2 >= 0 && j2 <= 9){
					if(!blockListener.Block_CheckHasCell(i2, j2))
						freeCells++;
				}
			}
		}
		
		if(freeCells == Count)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Removing the collider stops further mouse events on the piece; each visible cell then runs a
	/// twelve-step ActionColorTo sequence alternating between two colours.
	/// </summary>
	public void GameOverEffect(){
		Destroy(gameObject.collider2D);

		Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);

		for(int i = 1; i < transforms.Length; i++){ 
			if(transforms[i].gameObject.activeSelf){
				transforms[i].gameObject.AddComponent<EvmeTo.Actor>().addAction(new EvmeTo.ActionSequence(
					new EvmeTo.Action[]{
						new EvmeTo.ActionColorTo(0, 0, 0, 1, 0.1f),
						new EvmeTo.ActionColorTo(1, 1, 1, 1, 0.1f),
						new EvmeTo.ActionColorTo(0, 0, 0, 1, 0.1f),
						new EvmeTo.ActionColorTo(1, 1, 1, 1, 0.1f),
						new EvmeTo.ActionColorTo(0, 0, 0, 1, 0.1f),
						new EvmeTo.ActionColorTo(1, 1, 1, 1, 0.1f),
						new EvmeTo.ActionColorTo(0, 0, 0, 1, 0.1f),
						new EvmeTo.ActionColorTo(1, 1, 1, 1, 0.1f),
						new EvmeTo.ActionColorTo(0, 0, 0, 1, 0.1f),
						new EvmeTo.ActionColorTo(1, 1, 1, 1, 0.1f),
						new EvmeTo.ActionColorTo(0, 0, 0, 1, 0.1f),
						new EvmeTo.ActionColorTo(1, 1, 1, 1, 0.1f)
				}));
			}
		}
	}

	/// <summary>
	/// Board (row, column) to world point, the inverse of the rounding above; e.g. (0, 0) gives
	/// (−3.06, 3.7) and (9, 9) gives (3.06, −2.42).
	/// </summary>
	public static Vector3 MatrixToPosition(int i, int j){
		return new Vector3(j * 0.68f + B_LEFT, B_TOP - 0.68f * i, 0);
	}

	/// <summary>
	/// Callbacks the owner supplies; the drag, drop and fit tests all call Block_CheckHasCell, so a
	/// listener must be set before any of them run.
	/// </summary>
	public interface IBlockListener{
		void Block_TouchDown(Block block);
		void Block_Move(Vector3 bPosition, bool isFull);
		void Block_Up(Vector3 bPosition, bool isFull, List<BPoint> points, Sprite blockSprite);
		bool Block_CheckHasCell(int imatrix, int jmatrix);
		void Block_Removed(int blockIndex);
	}
}
