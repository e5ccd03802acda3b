/*
 * Sequencer command that moves the actor named by parameter 0 toward where parameter 1's object
 * stood at start, setting the Animator integer id to 2 for running or 1 for walking each frame.
 * Within threshold it sets id to 0, sends the Arrived message a second later, then stops; a
 * missing actor stops it at once.
 */
namespace PixelCrushers.DialogueSystem.SequencerCommands {
	using UnityEngine;
	using UnityEngine.UI;
	
    public class SequencerCommandMoveTowards : SequencerCommand {

		Transform actor;
		Transform target;

		Vector3 targetPoint;
		Animator anim;

		bool running;
		float step;
		float moveSpeed = 0.5f;
		float threshold = 1f;

		int animId;

		bool reached;

		public SequencerCommandMoveTowards() {
		}

		public void Start() {
			actor = GameObject.Find(GetParameterAs<string>(0)).transform;
			target = GameObject.Find(GetParameterAs<string>(1)).transform;
			running = GetParameterAsBool(2);
			moveSpeed = GetParameterAsFloat(3, 0.1f);
			threshold = GetParameterAsFloat(4, 1f);

			anim = actor.GetComponent<Animator>();
			// The target position is captured once, so later movement of the target is ignored.
			targetPoint = target.position;

			animId = running ? 2 : 1;
			
		}

		public void Update(){
			MoveTowardsTarget(targetPoint);
		}



		void MoveTowardsTarget(Vector3 target){
			if (actor){
				if ((target - actor.position).magnitude > threshold){
					step = moveSpeed * Time.deltaTime;

					actor.position = Vector3.MoveTowards(actor.position, target, step);

					if (anim){
						anim.SetInteger("id", animId);
					}


				} else {
					Reached();
				}
			} else {
				Stop();
			}
		}

		void Reached(){
			if (reached)
				return;
			
			reached = true;

			if (anim){
				anim.SetInteger("id", 0);
			}

			Invoke("Arrived", 1f);
		}

		void Arrived(){
			Sequencer.Message("Arrived");
			Stop();
		}

    }

}
