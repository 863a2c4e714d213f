/*
 * Static wrappers that forward ad, rating, sharing, connectivity and dialog requests to static
 * methods of the current Android activity through AndroidJavaObject.CallStatic. The Java handles
 * are created when the class is first used, so these calls need an Android player.
 */
using UnityEngine;

public class BridgeHelper : MonoBehaviour {

	public static bool DEBUG = false;

	static AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	static AndroidJavaObject ajo = ajc.GetStatic<AndroidJavaObject>("currentActivity");

	public static void setAdVisibility(bool isBanner, bool isVisible){
		// DEBUG skips only the ad call; the other wrappers have no such check.
		if(DEBUG)
			return;
		ajo.CallStatic("setAdVisible", isBanner, isVisible);
	}

	public static void rate(){
		ajo.CallStatic("rate");
	}

	public static bool showVungleAd(){
        return ajo.CallStatic<bool>("showVungleAd");
	}

	public static bool isOnline(){
		return ajo.CallStatic<bool>("isOnline");
	}
	
	public static void moregame(){
		ajo.CallStatic ("moregame");
	}
	
	public static void share(){
		ajo.CallStatic ("share");
    }

    /// <summary>
    /// The Java side receives an object name and two method names as strings.
    /// </summary>
    public static void showDialog(IDialogListener dialogListener, string objectName, string PositiveMethod, string NegativeMethod){
        ajo.CallStatic("showDialog", objectName, PositiveMethod, NegativeMethod);
	}

    public interface IDialogListener{
        void DialogButtonClicked(int buttonIndex);
    }
}
