/*
 * One leaderboard row of rank, name and score labels; the rank label is optional, and each setter
 * rebuilds its label after setting the text.
 */
using UnityEngine;
using EvmeTo;

public class HiScore : MonoBehaviour {

	public LabelGui sttLabel;
	public LabelGui nameLabel;
	public LabelGui scoreLabel;

	/// <summary>
	/// sttLabel may be null; the other two labels are required.
	/// </summary>
	public void setColor(Color color){
		if(sttLabel != null)
			sttLabel.setColor(color);
		nameLabel.setColor (color);
		scoreLabel.setColor (color);
	}

	public void setName(string playerName){
		nameLabel.setText(playerName);
		nameLabel.Build();
	}

	public void setScore(int score){
		scoreLabel.setText("" + score);
		scoreLabel.Build();
	}

	public void setStt(int stt){
		if(sttLabel != null){
			sttLabel.setText ("" + stt);
			sttLabel.Build();
		}
	}
}
