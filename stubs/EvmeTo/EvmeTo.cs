// A small working replacement of the maker's EvmeTo toolkit (not the real one): buttons, text
// labels, and actors that run tweens over game time.
using System.Collections.Generic;
using UnityEngine;

namespace EvmeTo {

	public class PKButton : MonoBehaviour {
		public int buttonIndex;

		List<IPKButtonListener> listeners = new List<IPKButtonListener>();

		public void addPKButtonListener(IPKButtonListener listener){
			listeners.Add(listener);
		}

		void OnMouseUpAsButton(){
			foreach(IPKButtonListener listener in listeners.ToArray())
				listener.PKButton_Clicked(buttonIndex);
		}

		public interface IPKButtonListener{
			void PKButton_Clicked(int buttonIndex);
		}
	}

	public class LabelGui : MonoBehaviour {
		string text = string.Empty;
		string shown = string.Empty;

		public Color color { get; private set; }

		public void setText(string text){
			this.text = text;
		}

		// Shows the text last set.
		public void Build(){
			shown = text;
		}

		public void setColor(Color color){
			this.color = color;
		}

		public string getText(){
			return shown;
		}
	}

	public class Actor : MonoBehaviour {
		List<Action> actions = new List<Action>();

		public void addAction(Action action){
			actions.Add(action);
		}

		void Update(){
			foreach(Action action in actions.ToArray())
				if(action.act(gameObject, Time.deltaTime))
					actions.Remove(action);
		}
	}

	// A tween: begins on its first frame and is done once its duration has passed.
	public abstract class Action {
		protected float duration;
		protected System.Func<float, float> interpolation;
		float time;
		bool began;

		public virtual bool act(GameObject target, float delta){
			if(!began){
				began = true;
				begin(target);
			}
			time += delta;
			float alpha = duration > 0 ? System.Math.Min(1, time / duration) : 1;
			update(target, interpolation == null ? alpha : interpolation(alpha));
			return time >= duration;
		}

		protected virtual void begin(GameObject target){
		}

		protected virtual void update(GameObject target, float percent){
		}
	}

	public class ActionSequence : Action {
		Action[] actions;
		int index;

		public ActionSequence(Action[] actions){
			this.actions = actions;
		}

		public override bool act(GameObject target, float delta){
			while(index < actions.Length && actions[index].act(target, delta)){
				index++;
				delta = 0;
			}
			return index == actions.Length;
		}
	}

	public class ActionColorTo : Action {
		Color start, end;
		SpriteRenderer renderer;

		public ActionColorTo(float r, float g, float b, float a, float duration){
			end = new Color(r, g, b, a);
			this.duration = duration;
		}

		protected override void begin(GameObject target){
			renderer = target.GetComponent<SpriteRenderer>();
			start = renderer.color;
		}

		protected override void update(GameObject target, float percent){
			renderer.color = Color.Lerp(start, end, percent);
		}
	}

	// Moves localPosition, or with scale set tweens localScale.
	public class ActionMoveTo : Action {
		Vector3 start, end;
		bool scale;

		public ActionMoveTo(float x, float y, float duration, System.Func<float, float> interpolation) : this(x, y, duration, interpolation, false){
		}

		protected ActionMoveTo(float x, float y, float duration, System.Func<float, float> interpolation, bool scale){
			end = new Vector3(x, y, 0);
			this.duration = duration;
			this.interpolation = interpolation;
			this.scale = scale;
		}

		protected override void begin(GameObject target){
			start = scale ? target.transform.localScale : target.transform.localPosition;
			end.z = start.z;
		}

		protected override void update(GameObject target, float percent){
			if(scale)
				target.transform.localScale = Vector3.Lerp(start, end, percent);
			else
				target.transform.localPosition = Vector3.Lerp(start, end, percent);
		}
	}

	public class ActionScaleTo : ActionMoveTo {
		public ActionScaleTo(float x, float y, float duration, System.Func<float, float> interpolation) : base(x, y, duration, interpolation, true){
		}
	}

	public class ActionDelay : Action {
		public ActionDelay(float duration){
			this.duration = duration;
		}
	}

	public class ActionRunnable : Action {
		System.Action runnable;

		public ActionRunnable(System.Action runnable){
			this.runnable = runnable;
		}

		public override bool act(GameObject target, float delta){
			runnable();
			return true;
		}
	}

	public static class Interpolation {
		// Exponential ease-out, 2 to the power -10a, stretched to run exactly from 0 to 1.
		public static readonly System.Func<float, float> exp10Out = a => 1 - ((float)System.Math.Pow(2, -10 * a) - 1f / 1024) / (1 - 1f / 1024);

		// Swing-in (back, scale 2): dips below 0 before rising to 1.
		public static readonly System.Func<float, float> swingIn = a => a * a * (3 * a - 2);
	}
}
