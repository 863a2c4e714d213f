/*
 * Shows a one-row board from PlayerPrefs: rank 1, the stored "Name" and "BEST", which read as
 * empty and 0 if never saved. Buttons report their index in pkButtons, set in Start: 0 asks the
 * listener to rename, 1 only hides the board, and any other index does nothing.
 */
using UnityEngine;
using EvmeTo;

public class LeaderBoard : MonoBehaviour, PKButton.IPKButtonListener {

	public HiScore hiScore;

	public PKButton[] pkButtons;

	ILeaderBoardListener leaderBoardListener;

	public void addLeaderBoardListener(ILeaderBoardListener leaderBoardListener){
		this.leaderBoardListener = leaderBoardListener;
	}

	void Start () {
		for (int i = 0; i < pkButtons.Length; i++) {
			pkButtons[i].addPKButtonListener(this);
			pkButtons[i].buttonIndex = i;
		}
	}

	/// <summary>
	/// The game keeps only the player's own name and best, so they are the whole board.
	/// </summary>
	public void Show(){
		gameObject.SetActive(true);
		hiScore.setStt(1);
		hiScore.setName(PlayerPrefs.GetString("Name"));
		hiScore.setScore(PlayerPrefs.GetInt("BEST"));
	}

	public void PKButton_Clicked(int buttonIndex){
		switch(buttonIndex){
			case 0:
				leaderBoardListener.LeaderBoard_Rename();
				break;
			case 1:
				gameObject.SetActive(false);
				break;
		}
	}

	public interface ILeaderBoardListener{
		void LeaderBoard_Rename();
	}
}
