/*
 * Init loads the review settings, except on Amazon builds, where it returns before setting
 * initialized. Both Ask methods return without acting, whether or not Init ran.
 */
using UnityEngine;

public class ReviewManager : Saveable 
{
	static ReviewSettingsData data;

    static bool initialized = false;
	
	public static ReviewManager instance 
	{
		get {
			return Singleton<ReviewManager>.instance;
		}	
	}	
	
	public override void Init()
	{
        if (MasterObject.build.amazonIAP)
        {
            return;
        }

        data = (ReviewSettingsData) JsonManager.GetJsonData( typeof( ReviewSettingsData ) );
		
		if ( data == null )
		{
			// A missing settings file is only logged. initialized is still set to true below.
			GeneratedPlugin.DebugLogError( "unable to get assets/template/resources/review_settings.json.txt" );
		}

        initialized = true;
	}

	public static void AskForReview()
	{
        if (!initialized)
            return;
	}

	public static void AskForReviewNow()
	{
        if (!initialized)
            return;

	}
}
