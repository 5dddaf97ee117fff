using UnityEngine;

/*
The live instance of T (or a subclass of it) in the scene, found on first use and again once it is destroyed.
Never creates one: null when there is none.
*/
public class Singleton<T> where T : UnityEngine.Object
{
	private static T sInstance;
	
	public static void ClearInstance()
	{
		sInstance = null;
	}
		
	public static T instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = (T) Object.FindObjectOfType(typeof (T));
			}
			return sInstance;
		}
	}
}
