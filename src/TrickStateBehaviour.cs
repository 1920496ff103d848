/*
 * On animator states, entry flags the skater as tricking and reports the trick's window and danger
 * to the player; exit clears the flag.
 */
using UnityEngine;

public class TrickStateBehaviour : StateMachineBehaviour {

	public float endTime = 0.5f;
    public bool dangerous = true; //just means doing the trick is dangerous -> may be knocked off board 
	public Trick trick;
	public float startTime;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // SkaterController must sit on the animator's own object, while PlayerController may be on
        // it or a parent.
        animator.GetComponent<SkaterController>().doingTrick = true;
		animator.GetComponentInParent<PlayerController>().AddTrickFromAnimation(new TrickAnimationInfo(
			trick, startTime, endTime, dangerous
		));
	}

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        animator.GetComponent<SkaterController>().doingTrick = false;
    }
}
