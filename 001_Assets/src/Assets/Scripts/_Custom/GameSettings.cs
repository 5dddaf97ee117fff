/*
 * Static remote-sync base addresses, one per platform; both hold the same value.
 */
using UnityEngine;

public class GameSettings 
{
	public static string remoteSyncURL_iOS = "http://remotesync.example/SummitX/remotesync/";		
	public static string remoteSyncURL_Android = "http://remotesync.example/SummitX/remotesync/";	

}
