/*
 * Relays the book Animator's animation events to the matching CBonusGame handlers, drops them
 * while BonusGameController is unassigned, and each event finds its method by name.
 */
using UnityEngine;

public class CBonusSymbolAnim : MonoBehaviour {
	public CBonusGame BonusGameController;
	
	public void AnimationStart()
    {
        if (BonusGameController != null)
        {
	        BonusGameController.AnimationOpenIconStart();
        }
    }

	public void AnimatopnCompleted()
	{
		if (BonusGameController != null)
		{
			BonusGameController.AnimationOpenIconCompleted();
		}
	}

	public void AnimationFirstCompleted()
	{
		if (BonusGameController != null)
		{
			BonusGameController.AnimationFirstCompleted();
		}
	}
}
