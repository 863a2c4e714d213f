/*
 * Game-over panel: show fills the score labels, then slides six actors into place and, after 0.5
 * s, scales up a seventh. Each button is tagged with its array index in Start, and
 * PKButton_Clicked maps that index to restarting the scene, opening the leaderboard through the
 * listener, opening a store page, quitting or sharing.
 */
using UnityEngine;
using EvmeTo;

public class GameOver : MonoBehaviour, PKButton.IPKButtonListener {

	public EvmeTo.LabelGui scoreLabel;
	public EvmeTo.LabelGui bestLabel;

	public PKButton[] pkButtons;

	public Actor[] actors;

	IGameOverListener gameOverListener;

	public void addGameOverListener(IGameOverListener gameOverListener){
		this.gameOverListener = gameOverListener;
	}

	// Use this for initialization
	void Start () {
		for (int i = 0; i < pkButtons.Length; i++) {
			pkButtons[i].addPKButtonListener(this);
			// The index set here is what PKButton_Clicked switches on, so array order decides each
			// button's action.
			pkButtons[i].buttonIndex = i;
		}
	}

	public void show(int score, int best){
		gameObject.SetActive(true);

		scoreLabel.setText("" + score);
		scoreLabel.Build();

		bestLabel.setText("" + best);
		bestLabel.Build();

		StartActions();
	}

	void StartActions(){
		// Needs at least six buttons and seven actors; button 5 is shown here and hidden again
		// when the leaderboard opens.
		pkButtons[5].gameObject.SetActive(true);
		
		actors[0].addAction(new ActionMoveTo(0, 0, 0.5f, Interpolation.exp10Out));
		actors[1].addAction(new ActionMoveTo(0, 0, 0.5f, Interpolation.exp10Out));
		
		actors[2].addAction(new ActionMoveTo(-2.3f, -2.18f, 0.5f, Interpolation.exp10Out));
		actors[3].addAction(new ActionMoveTo(2.3f, -2.18f, 0.5f, Interpolation.exp10Out));
		actors[4].addAction(new ActionMoveTo(-0.62f, -2.8f, 0.5f, Interpolation.exp10Out));
		actors[5].addAction(new ActionMoveTo(0.62f, -2.8f, 0.5f, Interpolation.exp10Out));
		
		actors[6].addAction(new ActionSequence(
			new Action[]{
				new ActionDelay(0.5f),
				new ActionScaleTo(1, 1, 0.5f, Interpolation.exp10Out)
		}));
	}

	public void PKButton_Clicked(int buttonIndex){
		switch(buttonIndex){
			case 0:
				// Reloading the scene starts a fresh session, score included.
				Application.LoadLevel("GameScreen");
				break;
			case 1:
				pkButtons[5].gameObject.SetActive(false);
				
				if(gameOverListener != null)
					gameOverListener.GameOver_ShowLeaderBoard();
				break;
			case 2:
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.blockmania.blast.puzzle");
				break;
			case 3:
				Application.Quit();
				break;
			case 4:
				BridgeHelper.share();
				break;
			case 5:
				Application.OpenURL ("https://play.google.com/store/apps/details?id=com.block.puzzle.mania.blast");
				break;
		}
	}

	public interface IGameOverListener{
		void GameOver_ShowLeaderBoard();
	}
}
