/*
 * One board square: active means occupied and CanEat marks it for clearing. Eat leaves behind a
 * copy loaded from the Cell resource that shrinks to zero over 0.3 s and then destroys itself,
 * while the square itself is only hidden.
 */
using UnityEngine;

public class Cell : MonoBehaviour {

	public bool CanEat{get;set;}

	public void setDrawable(Sprite sprite){
		gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
	}

	public void Eat(){
		GameObject cellObject = Instantiate(Resources.Load<GameObject>("Cell")) as GameObject;
		cellObject.transform.position = transform.position;
		cellObject.GetComponent<SpriteRenderer>().sprite = this.gameObject.GetComponent<SpriteRenderer>().sprite;
		cellObject.AddComponent<EvmeTo.Actor>().addAction(new EvmeTo.ActionSequence(
			new EvmeTo.Action[]{
				new EvmeTo.ActionScaleTo(0, 0, 0.3f, EvmeTo.Interpolation.swingIn),
				new EvmeTo.ActionRunnable(delegate { Destroy(cellObject); })
		}));
	}
}
