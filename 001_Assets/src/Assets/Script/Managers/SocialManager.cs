/*
 * Builds Facebook post parameters and shows Twitter result dialogs. PostToMyWall and
 * PostToFriendsWall store the parameters in a static dictionary and call PostToFacebook, which has
 * an empty body. The Twitter posting methods are empty as well. PublishFacebookPost waits for
 * login and checks the parameters and guest status but sends nothing. A failed Twitter login
 * offers Yes or Cancel, which lead to TwitterLogInAgain and TwitterPostCanceled; both are empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocialManager : Saveable
{
	/// <summary>
	/// Read by TwitterPostSuccessful to decide whether to show the success dialog. No shown code
	/// changes it.
	/// </summary>
	static bool useTwitterSuccessDialog = true;

	static string twitterMessage = string.Empty;
	
	static bool showingStatus = false;

	//Facebook
	static Dictionary<string, string> facebookPostParams = null;
	
	public static SocialManager instance 
	{
		get {
			return Singleton<SocialManager>.instance;
		}	
	}

	#region Twitter

	public static void PostToTwitter(string message)
	{
		PostToTwitter(message, true);
	}

	public static void PostToTwitter(string message, bool useSuccessDialog)
	{
        
	}

    static void TwitterPostConfirmed(MUIElement elem)
    {
    }

	static void TwitterPost()
	{
	}

	static void TwitterPostAgain(MUIElement elem)
	{
        TwitterPostConfirmed(null);
	}

	static void TwitterLogInAgain(MUIElement elem)
	{
	}

	static void TwitterLoginSuccessful(string username)
	{
		TwitterPost();
	}

	static void TwitterLoginFailed(string error)
	{
		GeneratedPlugin.DebugLog("TwitterLoginFailed: " + error);
		DialogManager.instance.DoTwoButtonDialog(Util.GetLocalizedString("Login Failed"), Util.GetLocalizedString("Would you like to try logging in again?"), TwitterLogInAgain, Util.GetLocalizedString("Yes"), TwitterPostCanceled, Util.GetLocalizedString("Cancel"));
	}

	static void TwitterPostCanceled(MUIElement element)
	{
	}
	
	static void TwitterPostSuccessful(object response)
	{
		GeneratedPlugin.DebugLog("TwitterPostSuccessful");
		if ( useTwitterSuccessDialog )
		{
			DialogManager.instance.DoOneButtonDialog( Util.GetLocalizedString("Your tweet was posted!"), Util.GetLocalizedString("Share"), null );
		}
	}

	static void TwitterPostFailed(string error)
	{
		// The raw error text is appended after a blank line, below the localized message.
		DialogManager.instance.DoOneButtonDialog(Util.GetLocalizedString("There was an error posting your tweet. Please try again later.") + "\n\n" + error, Util.GetLocalizedString("Tweet Post Error"));
	}
	
	#endregion

	#region Facebook

    static void PostToFacebook()
    {
    }

    IEnumerator PublishFacebookPost()
	{
        // Checks once per frame until login has finished.
        while (!LoginMasterObject.instance.loginInitialized)
        {
            yield return 0;
        }

		if ( facebookPostParams != null )
		{
            if (!LoginMasterObject.instance.guest)
            {
            }
		}
	}

	#endregion

	public static void PostToMyWall(string description, string link, string linkName, string linkToImage, string caption)
	{
		// Each call replaces the dictionary, so only the parameters of the latest request remain.
		facebookPostParams = new Dictionary<string, string>();
		facebookPostParams.Add("link", link);
		facebookPostParams.Add("picture", linkToImage);
		facebookPostParams.Add("name", linkName);
		facebookPostParams.Add("caption", caption);
		facebookPostParams.Add("description", description);
		
		PostToFacebook();
	}

	public static void PostToFriendsWall(string description, string link, string linkName, string linkToImage, string caption, string id)
	{
		facebookPostParams = new Dictionary<string, string>();
		facebookPostParams.Add("link", link);
		facebookPostParams.Add("name", linkName);
		facebookPostParams.Add("picture", linkToImage);
		facebookPostParams.Add("caption", caption);
		facebookPostParams.Add("description", description);
		// Same keys as PostToMyWall, plus target_id holding the friend's id.
		facebookPostParams.Add("target_id", id);
		
		PostToFacebook();
	}
}
