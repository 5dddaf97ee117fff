using System.Collections.Generic;
using UnityEngine;

public class AndroidBackButtonManager : MonoBehaviour
{
	public static AndroidBackButtonManager instance
	{
		get { return Singleton<AndroidBackButtonManager>.instance; }
	}

	// the AndroidBackButtons that are showing, the newest last
	public List<AndroidBackButton> buttonStack = new List<AndroidBackButton>();

	void Update()
	{
		if (InputEx.GetKeyDown(KeyCode.Escape) && buttonStack.Count > 0)
		{
			buttonStack[buttonStack.Count - 1].Activate();
		}
	}
}
