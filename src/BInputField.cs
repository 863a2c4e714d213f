/*
 * Edits a name one typed character at a time. Show opens it empty, and each frame's
 * Input.inputString is applied in order: '\b' removes the last character and does nothing on empty
 * text, and the label is rebuilt after each change. Either button hides the dialog and hands the
 * text and the button's index to the listener; Start sets that index from the button's place in
 * pkButtons.
 */
using UnityEngine;
using EvmeTo;

/// <summary>
/// The name dialog: typed keys edit the text ('\b' deletes one); OK (0) and cancel (1) close it.
/// </summary>
public class BInputField : MonoBehaviour, PKButton.IPKButtonListener {

	public LabelGui textLabel;

	public PKButton[] pkButtons;

	string text = string.Empty;

	IBInputFieldListener inputFieldListener;

	public void addInputFieldListener(IBInputFieldListener inputFieldListener){
		this.inputFieldListener = inputFieldListener;
	}

	void Start () {
		for (int i = 0; i < pkButtons.Length; i++) {
			pkButtons[i].addPKButtonListener(this);
			pkButtons[i].buttonIndex = i;
		}
	}

	public void Show(){
		gameObject.SetActive(true);
		setText(string.Empty);
	}

	void Update(){
		foreach(char c in Input.inputString){
			if(c != '\b')
				setText(text + c);
			else if(text.Length > 0)
				setText(text.Substring(0, text.Length - 1));
		}
	}

	void setText(string text){
		this.text = text;
		textLabel.setText(text);
		textLabel.Build();
	}

	public void PKButton_Clicked(int buttonIndex){
		gameObject.SetActive(false);
		inputFieldListener.BInputField_ButtonClicked(text, buttonIndex);
	}

	public interface IBInputFieldListener{
		void BInputField_ButtonClicked(string text, int buttonIndex);
	}
}
