/*
 * Sets up one or two split-screen cameras, then spawns the player characters once the skin data is
 * available and points each camera at its player. Init must run first. It fills cams, gives each
 * camera a temporary spawn-point target and sets initialized, which Update waits for. Update runs
 * its spawn step while skinId is 0, so it spawns once as long as the chosen id is nonzero. The
 * static helpers let other scripts, such as Trigger, reach the spawned players through the
 * singleton.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplineRockSpawner : MonoBehaviour
{
    public static SplineRockSpawner instance { get { return Singleton<SplineRockSpawner>.instance; } }
	public List<SplineRock> players = new List<SplineRock>();
	public List<SplineRockCam> cams = new List<SplineRockCam>();
	
	public Transform spawnPoint;
	public float twoPlayerSpawnOffset = 2f;
	private int ron_id = 73439859;
    private int goji_id = 337697514;
    private int skinId;
    private int secondSkinId;
    private bool initialized;

    /// <summary>
    /// Builds a UI camera that only renders the layer named hudMask, drawn in the given viewport
    /// rectangle, so each half of a split screen gets its own HUD.
    /// </summary>
    public static void CreateHudCam(string hudMask, Rect rect)
    {
        GameObject camGameObject = new GameObject("HudCam_" + hudMask, typeof(Camera));
        MUISystem.SetUpUICamera(camGameObject.camera, MUISystem.instance.camera.pixelWidth, MUISystem.instance.camera.pixelHeight);
        // Adjust the HUD cameras depth so this camera renders on top of the HUD cameras.
        camGameObject.camera.depth *= 0.5f;
        LayerMask layerMask = 0;
        int hudLayer = LayerMask.NameToLayer(hudMask);
        // NameToLayer returns -1 for an unknown name, which becomes an empty mask; for layer 8 the
        // mask would be 1 << 8 = 256.
        layerMask = hudLayer < 0 ? 0 : 1 << hudLayer;
        // Even after this error the camera is still created, with a culling mask that renders
        // nothing.
        if ((int)layerMask == 0)
        {
            GeneratedPlugin.DebugLogError("You need to have a " + hudMask + " layer in tags");
        }
        camGameObject.camera.cullingMask = layerMask;
        camGameObject.camera.rect = rect;
    }
	
	public void Init()
	{
        // Resetting skinId to 0 lets Update spawn the players again after each Init.
        skinId = 0;
		// spawn both players, set up system
		SplineRockCam cam = (SplineRockCam)Util.FindExpensivelyObjectOfType(typeof(SplineRockCam));

        cams.Clear();
		cams.Add(cam);
		
		if (GUIMainScreen.isTwoPlayer)
		{		
			Vector3 spawnOffset = new Vector3(0,0,twoPlayerSpawnOffset);
			
			// create cam2, set up system
			GameObject cam2obj = (GameObject)Instantiate(cam.gameObject);
			SplineRockCam cam2 = (SplineRockCam)cam2obj.GetComponent(typeof(SplineRockCam));
            cam2.isTwoPlayerCam = true;
			Destroy (cam2.GetComponent(typeof(AudioListener)));
			// Player one's camera takes the left half of the screen and player two's the right
			// half.
			cam.camera.rect = new Rect(0,0,0.5f,1f);
			cam2.camera.rect = new Rect(0.5f,0,0.5f,1f);
			
            CreateHudCam("Player1", new Rect(0, 0, 0.5f, 1f));
            CreateHudCam("Player2", new Rect(0.5f,0,0.5f,1f));
			
			// Temporary spawn-point objects give the cameras a target before the players exist;
			// they sit 2 * twoPlayerSpawnOffset apart along z.
			Transform sp1 = new GameObject("SpawnPoint1").transform;
			sp1.position = spawnPoint.position + spawnOffset;
			cam.SendMessage("SetTarget", sp1);
			
			Transform sp2 = new GameObject("SpawnPoint2").transform;
			sp2.position = spawnPoint.position - spawnOffset;
			cam2.SendMessage("SetTarget", sp2);
			
			cams.Add(cam2);
			
			//mask out different skyboxes
			cam2.camera.cullingMask = cam2.camera.cullingMask & ~(1 << LayerMask.NameToLayer("Sky1"));
			cam.camera.cullingMask = cam.camera.cullingMask & ~(1 << LayerMask.NameToLayer("Sky2"));
		}
		else
		{
			// In single-player mode the main camera follows spawnPoint directly until a player is
			// spawned.
			Camera.main.SendMessage("SetTarget", spawnPoint);
		}

        initialized = true;
    }

    private void Start()
    {
	}

    private void Update()
    {
        if (initialized && skinId == 0 && JsonManager.ManagedEntriesDictionary.ContainsKey(typeof(EquippableSkin)))
        {

            // Each slot value overwrites skinId, so the last value in the dictionary's enumeration
            // order is used.
            foreach (int keyId in EquipmentManager.instance.equipmentSlots.Values)
            {
                skinId = keyId;
            }

            // The second player gets whichever of ron_id and goji_id the first player is not
            // wearing; any other equipped id gives ron_id.
            if (skinId == ron_id)
            {
                secondSkinId = goji_id;
            }
            else
            {
                secondSkinId = ron_id;
            }
            

            EquippableSkin skin_json = (EquippableSkin)JsonManager.ManagedEntriesDictionary[typeof(EquippableSkin)][skinId];
			
			Vector3 spawnOffset = Vector3.zero;
			// With a zero offset the single player spawns exactly at spawnPoint. In two-player
			// mode player one spawns at +z and player two at -z, matching the spawn points given
			// to the cameras in Init.
			if (GUIMainScreen.isTwoPlayer)
				spawnOffset = new Vector3(0,0,twoPlayerSpawnOffset);
			
			GameObject obj = AssetManager.instance.GetAsset<GameObject>(skin_json.skin);
            GeneratedPlugin.DebugLog("about to Instantiate " + obj.name);

            GameObject go = (GameObject)Instantiate(obj, spawnPoint.position + spawnOffset, spawnPoint.rotation);
			SplineRock newPlayer = (SplineRock)go.GetComponent(typeof(SplineRock));
			
			// SplineRock.instance refers to the first player, even in two-player mode.
			SplineRock.instance = newPlayer;
			
			players.Add(newPlayer);
			
			if (GUIMainScreen.isTwoPlayer)
			{				
                EquippableSkin skin_json2 = (EquippableSkin)JsonManager.ManagedEntriesDictionary[typeof(EquippableSkin)][secondSkinId];

                GameObject obj2 = AssetManager.instance.GetAsset<GameObject>(skin_json2.skin);
                GeneratedPlugin.DebugLog("about to Instantiate " + obj2.name);

                GameObject go2 = (GameObject)Instantiate(obj2, spawnPoint.position - spawnOffset, spawnPoint.rotation);
				SplineRock newPlayer2 = (SplineRock)go2.GetComponent(typeof(SplineRock));
				newPlayer2.controlIndex = 1;
			
				players.Add(newPlayer2);

				// A camera marked isTwoPlayerCam follows player two and the others follow player
				// one; SetTarget replaces the temporary spawn-point target.
				foreach(SplineRockCam c in cams){
					GeneratedPlugin.DebugLog("About to set camera");
					if (c.isTwoPlayerCam){
						c.SendMessage("SetTarget", newPlayer2.transform);
						c.SetSplineRock(newPlayer2);						
					}else{
						c.SendMessage("SetTarget", newPlayer.transform);
						c.SetSplineRock(newPlayer);
					}
				}
			}
			else
			{
				foreach(SplineRockCam c in cams)
				{
					c.SendMessage("SetTarget", newPlayer.transform);
					c.SetSplineRock(newPlayer);
				}
			}
		}
	}
	
	public static bool SpawnedPlayers()
	{
		// Returns false when there is no spawner or no player has been spawned yet.
		if (instance == null)
			return false;
		
		return instance.players.Count > 0;
	}
	
	public static SplineRock GetSplineRockMatchingGameObject(GameObject obj)
	{
		if (SpawnedPlayers() == false)
			return null;
		
		if (instance == null)
			return null;
		
		// Linear search by game object; returns null when nothing matches.
		foreach(SplineRock sr in instance.players)
			if(sr.gameObject == obj)
				return sr;
		
		return null;
	}
	
	public static List<SplineRock> GetSpawnedPlayers()
	{
		// Returns the live list rather than a copy, or null when there is no spawner.
		if (instance == null)
			return null;

		return instance.players;
	}
}
