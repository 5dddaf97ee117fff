/*
 * While enabled, the object's button sits on the manager's shared stack, and the manager can click
 * it through Activate.
 */
using UnityEngine;

public class AndroidBackButton : MonoBehaviour
{
	void OnEnable()
	{

		if (AndroidBackButtonManager.instance == null) 
		{
			GeneratedPlugin.DebugLogError("AndroidBackButtonManager.instance is null?");	
			return;
		}
		
		// OnDisable removes it again; when the manager is null at enable time, registration is
		// skipped.
		AndroidBackButtonManager.instance.buttonStack.Add(this);
		
		
	}
	void OnDisable()
	{
		if (AndroidBackButtonManager.instance != null)
			AndroidBackButtonManager.instance.buttonStack.Remove(this);
	}
	
	public void Activate()
	{
		
		MUIButton butt = (MUIButton)GetComponent(typeof(MUIButton));
		
		if (butt != null)
		{
			butt.DoEvent(MUIEvent.Click);
		}
		else
		{
			GeneratedPlugin.DebugLogError("no button!");	
		}
		
	
		
	}
}
