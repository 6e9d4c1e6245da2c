using UnityEngine;

public class CancelGlitterAnimation : StateMachineBehaviour
{
    /// <summary>
    /// Animator bool parameter name; must match the controller's parameter exactly.
    /// </summary>
    public string animStringGlitter = "Glitter";


    override public void OnStateEnter(Animator animator , AnimatorStateInfo stateInfo , int layerIndex )
    {
        // Each entry into this state resets that bool to false.
        animator.SetBool(animStringGlitter , false );
    }
    
}
