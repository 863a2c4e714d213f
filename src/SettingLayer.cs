/*
 * Three buttons are told apart by their index in pkButtons, set in Start: 0 asks the listener to
 * play, 1 flips isAudio and passes the new value on, and 2 asks for the leaderboard. isAudio is
 * static, so its value outlives the panel and scene reloads, and SoundManager checks it.
 */
using UnityEngine;
using EvmeTo;

public class SettingLayer : MonoBehaviour, PKButton.IPKButtonListener {

	public static bool isAudio = true;

	public PKButton[] pkButtons;

	ISettingLayerListener settingLayerListener;

	public void setSettingLayerListener(ISettingLayerListener settingLayerListener){
		this.settingLayerListener = settingLayerListener;
	}

	void Start () {
		for (int i = 0; i < pkButtons.Length; i++) {
			pkButtons[i].addPKButtonListener(this);
			pkButtons[i].buttonIndex = i;
		}
	}

	public void show(){
		gameObject.SetActive(true);
	}

	public void PKButton_Clicked(int buttonIndex){
		switch(buttonIndex){
			case 0:
				settingLayerListener.SettingLayer_Play();
				break;
			case 1:
				isAudio = !isAudio;
				settingLayerListener.SettingLayer_ChangeAudioSetting(isAudio);
				break;
			case 2:
				settingLayerListener.SettingLayer_ShowLeaderBoard();
				break;
		}
	}

	public interface ISettingLayerListener{
		void SettingLayer_Play();
		void SettingLayer_ChangeAudioSetting(bool isEnabled);
		void SettingLayer_ShowLeaderBoard();
	}
}
