/*
 * On each enable, looks up its MUIAnimator once and plays the "321Go" animation; instance comes
 * from DisabledSingleton.
 */
using UnityEngine;

public class GUIResumeScreen : MonoBehaviour {
    internal static GUIResumeScreen instance { get { return DisabledSingleton<GUIResumeScreen>.instance; } }
	
	MUIAnimator animator;
	
	public void OnEnable()
	{
		if(animator == null)
		{
			animator = GetComponent<MUIAnimator>();	
		}
		if(animator != null)
		{
			animator.PlayAnim("321Go");	
		}
	}
}
