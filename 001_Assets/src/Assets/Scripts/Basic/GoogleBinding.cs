/*
 * Sends Google Analytics event hits from Unity as GET requests for the __utm.gif tracking pixel.
 * StartSession must run first: it stores the account ID and domain, hashes the domain and the
 * device ID, and captures the screen size, build number and build name, and GetUrlParamString
 * reads all of these. The two tagging methods encode category, action and label, plus up to five
 * custom variables in one of them, into a utme string. They pass it to SaveEvent, which wraps it
 * in the full parameter string and starts a WWW request. The play count and the first and last
 * play times are properties the caller can set before tagging.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoogleBinding {
		
	//Actual tracking code from google
	string googleID;
	
	//url
	string googleDomainName;
	
	//Hash of google url 
	long domainHash;
	
	/// <summary>
	/// Hash of the device's unique identifier, set by StartSession and written into the __utma
	/// value.
	/// </summary>
	long playerID;
	int numTimesPlayed = 0;
	/// <summary>
	/// Seconds since the Unix epoch, where zero means unset; the TimeFirstPlayed and TimeLastPlayed
	/// getters replace zero with the current time on first read.
	/// </summary>
	long epochTimeFirstPlayed = 0;
	long epochTimeLastPlayed = 0;
	/// <summary>
	/// Set on each StartSession call and sent as the session start inside the __utma value.
	/// </summary>
	long epochStartSessionTime = 0;
	
	string screenResolution;
	string buildNum;
	string buildName;
	
	/// <summary>
	/// Each entry holds "name", "value" and "scope" keys, and TagEventWithCustomVars sends only the
	/// first five entries.
	/// </summary>
	List<Dictionary<string, string>> customVars = new List<Dictionary<string, string>>();

	public GoogleBinding() {
	}
	
	/// <summary>
	/// Must be called before any tagging, because GetUrlParamString reads every field set here;
	/// calling it again resets the session start time.
	/// </summary>
	public void StartSession(string id, string domainName) {
		googleID = id;
		googleDomainName = domainName;
		
		domainHash = Hash(googleDomainName);
		playerID = PlayerID();

        // For example, a 1280 by 720 screen gives "1280x720", which is sent as utmsr.
        screenResolution = Screen.width.ToString() + "x" + Screen.height.ToString();
        buildNum = GeneratedBuildData.instance.svnRevision.ToString();
        buildName = MasterObject.build.buildName.ToString();

		epochStartSessionTime = GetEpochTime();
	}
	
	/// <summary>
	/// Folds the characters from last to first into a running value with shifts and masks, so the
	/// same string of three or more characters always gives the same number. Names shorter than
	/// three characters get a random eight-digit value instead, so two calls with "ab" give
	/// different results.
	/// </summary>
	public static long Hash(string name) {
		if (name.Length < 3) {
			return Random.Range(10000000, 99999999);	
		}
		
        long a = 0;
        long b = 0;
		
        for (int i = name.Length-1; i >= 0; --i) {
            int ch = name[i];
            a = ((a << 6) & 268435455) + ch + (ch << 14);
            b = a & 266338304;
            a = (b != 0) ? (a ^ (b >> 21)) : a;
        }
        return a;
	}

	/// <summary>
	/// Stays the same on a given device as long as its identifier has at least three characters.
	/// </summary>
	public static long PlayerID() {
		return Hash(SystemInfo.deviceUniqueIdentifier);
	}
	
	public int NumPlays { 
		get { return numTimesPlayed; }
		set { numTimesPlayed = value; }
	}
	
	/// <summary>
	/// Reading this while the backing value is zero stores and returns the current epoch time, so
	/// the first read fixes the value unless the setter replaces it later.
	/// </summary>
	public long TimeFirstPlayed { 
		get { 
			if (epochTimeFirstPlayed == 0) {
				epochTimeFirstPlayed = GetEpochTime();
			}
			
			return epochTimeFirstPlayed; 
		}
		set { epochTimeFirstPlayed = value; }
	}
	
	public long TimeLastPlayed { 
		get { 
			if (epochTimeLastPlayed == 0) {
				epochTimeLastPlayed = GetEpochTime();
			}

			return epochTimeLastPlayed; 
		}
		set { epochTimeLastPlayed = value; }
	}
	
	/// <summary>
	/// While fewer than five variables are held, new ones are appended; from the fifth on they are
	/// inserted at the front, so the newest one is always among the five that get sent. Setting the
	/// same name twice creates two entries, and the scope here is always "*".
	/// </summary>
	public void SetCustomVar(string varName, string varValue) {
		Dictionary<string, string> customVar = new Dictionary<string, string>();
		customVar.Add("name", varName);
		customVar.Add("value", varValue);
		customVar.Add("scope", "*");
		
		if (customVars.Count >= 5) {
			customVars.Insert(0, customVar);
		}  else {
			customVars.Add(customVar);
		}
	}
	
	/// <summary>
	/// Same insertion rule as the two-argument overload, but with a scope chosen by the caller.
	/// </summary>
	public void SetCustomVar(string varName, string varValue, string varScope) {
		Dictionary<string, string> customVar = new Dictionary<string, string>();
		customVar.Add("name", varName);
		customVar.Add("value", varValue);
		customVar.Add("scope", varScope);
		
		if (customVars.Count >= 5) {
			customVars.Insert(0, customVar);
		}  else {
			customVars.Add(customVar);
		}
	}
	
	public void ClearCustomVar() {
		customVars.Clear();
	}
	
	/*
	category is a string meant to group objects that will be measured. Actions track the specific, basic interactions within those groups.
	*/
	public void TagEventWithAttributes(string category, Dictionary<string, string> data) {
		// Action comes from "action", else from "logString"; label comes from "label", else from
		// the first 60 characters of "stackTrace", so a 200-character trace is cut to 60 and a
		// 40-character one is kept whole. A missing key leaves an empty string.
		string action = string.Empty;
		string label = string.Empty;
		
		if (data.ContainsKey("action")) {
			action = data["action"];
		} else if (data.ContainsKey("logString")) {
			action = data["logString"];	
		}
		
		if (data.ContainsKey("label")) {
			label = data["label"];
		} else if (data.ContainsKey("stackTrace")) {
			label = data["stackTrace"].Substring(0, Mathf.Min(60, data["stackTrace"].Length));
		}
		
		// For example, category "Menu", action "Open" and an empty label give "5(Menu*Open*)".
		string utme = "5(" + WWW.EscapeURL(category) + "*" + WWW.EscapeURL(action) + "*" + WWW.EscapeURL(label) + ")";
		
		SaveEvent(utme);
	}

	/*
	category is a string meant to group objects that will be measured. Actions track the specific, basic interactions within those groups. 
	*/
	public void TagEventWithCustomVars(string category, string action, string label) {
		string utme1 = "5(" + WWW.EscapeURL(category) + "*" + WWW.EscapeURL(action) + "*" + WWW.EscapeURL(label) + ")";
		
		string utme2 = "8(";
		string utme3 = "9(";
		string utme4 = "11(";
		
		// Caps the count at five entries. With names a and b, values 1 and 2, and scopes s1 and s2
		// the result is "8(a*b)9(1*2)11(s1*s2)"; with no variables it is "8()9()11()".
		int count = customVars.Count;
		if (count >= 5) {
			count = 5;
		}
		
		for(int i = 0; i < count; ++i) {
			if (i > 0) { utme2 += "*"; utme3 += "*"; utme4 += "*"; }
			utme2 += WWW.EscapeURL(customVars[i]["name"]);
			utme3 += WWW.EscapeURL(customVars[i]["value"]);
			utme4 += WWW.EscapeURL(customVars[i]["scope"]);
		}
		utme2 += ")";
		utme3 += ")";
		utme4 += ")";
		
		string utme = utme1 + utme2 + utme3 + utme4;

		SaveEvent(utme);
	}
	
	/// <summary>
	/// Builds the full query and starts a WWW GET request for it; the response is not waited for
	/// here.
	/// </summary>
	void SaveEvent(string utme) {
		string urlBodyString = GetUrlParamString(utme);
		
		string fullUrlString = "http://www.google-analytics.com/__utm.gif?" + urlBodyString;
		
		WWW www = new WWW(fullUrlString);
	}
	
	/// <summary>
	/// The __utma value joins the domain hash, player ID, first, last and session-start times and
	/// the play count with dots. Reading TimeFirstPlayed and TimeLastPlayed here can set them to
	/// now if they are still zero.
	/// </summary>
	public string GetUrlParamString(string utme) {		
		long gaEpochTime = GetEpochTime();

        string utmaPart = string.Concat(domainHash, ".", playerID, ".", TimeFirstPlayed, ".", TimeLastPlayed, ".", epochStartSessionTime, ".", NumPlays,
                                 WWW.EscapeURL(";"), WWW.EscapeURL("+")
		);
	
        string utmzPart = "utmcsr" + WWW.EscapeURL("=") + "(direct)" + WWW.EscapeURL("|") +
                "utmccn" + WWW.EscapeURL("=") + "(direct)" + WWW.EscapeURL("|") +
                "utmcmd" + WWW.EscapeURL("=") + "(none)" + WWW.EscapeURL(";");
		
        string utmzPartFirst = string.Concat(domainHash, ".", gaEpochTime, ".", NumPlays, ".1.", utmzPart);

		// Hashtable enumeration does not follow insertion order, so the parameters in the result
		// may appear in any order.
		Hashtable hashParams = new Hashtable();
		hashParams["utmac"] = WWW.EscapeURL(googleID); //google ID actual
		
		hashParams["utmhn"] = WWW.EscapeURL(googleDomainName); //URL
		hashParams["utmdt"] = WWW.EscapeURL(buildNum); //buildNum
		hashParams["utme"] = utme; //utme
		hashParams["utmt"] = "event";
		
		hashParams["utmp"] = WWW.EscapeURL(buildName); //buildName
        

        hashParams["utmcr"] = "ISO-8859-1";

		hashParams["utmfl"] = Application.unityVersion.ToString();
		// A new random number for each request, from 1,000,000,000 up to 1,999,999,999.
		hashParams["utmn"] = Random.Range(1000000000, 2000000000).ToString();
		
		hashParams["utmsc"] = "24-bit";
		hashParams["utmsr"] = screenResolution;
		hashParams["utmwv"] = "4.9.1"; //"4.7.2" is another, but 4.9.1 is newest as of February 24, 2011
		hashParams["utmul"] = "en-us";
		hashParams["utmcc"] = "__utma" + WWW.EscapeURL("=") + utmaPart + "__utmz" + WWW.EscapeURL("=") + utmzPartFirst;
		
		List<string> utmValues = new List<string>();
		foreach(string key in hashParams.Keys) {
			utmValues.Add(key + "=" + hashParams[key]);
		}
		
		return string.Join("&", utmValues.ToArray());
	}
	
	/// <summary>
	/// Returns whole seconds since the Unix epoch in UTC, with fractional seconds dropped. For
	/// example, a span of 1 day, 2 h, 3 min and 4 s gives ((1*24+2)*60+3)*60+4 = 93784.
	/// </summary>
	public static long GetEpochTime() {
		System.DateTime currentTime = System.DateTime.UtcNow;
		System.DateTime epochTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		
		System.TimeSpan ts = currentTime.Subtract(epochTime);
		return ((ts.Days * 24 + ts.Hours) * 60 + ts.Minutes) * 60 + ts.Seconds;
	}
	
	/// <summary>
	/// Yields until the request finishes, then logs success or failure based on its error field.
	/// </summary>
	IEnumerator WaitForRequest(WWW www) {
		yield return www;

		if (www.error == null) {
			GeneratedPlugin.DebugLog("Successfully submitted tracking data");
		} else {
            GeneratedPlugin.DebugLog("Failed to send data " + www.text);
		}
	}
}
