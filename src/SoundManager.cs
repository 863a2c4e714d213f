using UnityEngine;

public class SoundManager {

	/// <summary>
	/// Plays the effect clip loaded from Resources under that name, while audio is on.
	/// </summary>
	public static void PlaySound(string name){
		if(SettingLayer.isAudio)
			AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>(name), Vector3.zero);
	}
}
