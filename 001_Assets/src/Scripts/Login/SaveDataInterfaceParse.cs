using System;
using System.Collections;

/*
The save data that LoginParseSaveDataInterface fetched from Parse, before SaveDataInterface.Load lays it over the save.
*/
public class SaveDataInterfaceParse {
	
	public static readonly SaveDataInterfaceParse instance = new SaveDataInterfaceParse();
	
	public Hashtable loadedData;
	public bool parsedNetworkTimestamp;
	public DateTime networkTimestamp;
}
