/*
 * Equippable ship data listing the prefab and audio asset references for its effects, missiles,
 * sounds and powerups. It adds no behaviour of its own.
 */
using UnityEngine;

[System.Serializable]
public class ShipItem : EquippableItem
{		

	/// <summary>
	/// RequireType constrains each reference to the asset type it must point at, here Transform
	/// prefabs.
	/// </summary>
	[RequireType(typeof(Transform))]public AssetManagerRef deathEffectPrefab;
	[RequireType(typeof(Transform))]public AssetManagerRef missilePrefab;

	/// <summary>
	/// AudioClip references for this ship's sounds.
	/// </summary>
	[RequireType(typeof(AudioClip))]public AssetManagerRef sfx_fireMissile;
	[RequireType(typeof(AudioClip))]public AssetManagerRef sfx_shipTurn;
	[RequireType(typeof(AudioClip))]public AssetManagerRef sfx_engine;

	[RequireType(typeof(Transform))] public AssetManagerRef powerup_autoPilotEffectPrefab;
	[RequireType(typeof(Transform))] public AssetManagerRef powerup_warpSpeedEffectPrefab;
	[RequireType(typeof(Transform))] public AssetManagerRef powerup_lightSpeedEffectPrefab;
	/// <summary>
	/// These Off variants pair with the autoPilot, warpSpeed and lightSpeed effects above; the
	/// other powerups have only one effect each.
	/// </summary>
	[RequireType(typeof(Transform))] public AssetManagerRef powerupOff_autoPilotEffectPrefab;
	[RequireType(typeof(Transform))] public AssetManagerRef powerupOff_warpSpeedEffectPrefab;
	[RequireType(typeof(Transform))] public AssetManagerRef powerupOff_lightSpeedEffectPrefab;
	[RequireType(typeof(Transform))] public AssetManagerRef powerup_cloakingEffectPrefab;
	[RequireType(typeof(Transform))] public AssetManagerRef powerup_multiplierEffectPrefab;
	[RequireType(typeof(Transform))] public AssetManagerRef powerup_tractorBeamEffectPrefab;	
	[RequireType(typeof(Transform))] public AssetManagerRef powerup_scDeathEffectPrefab;	
	[RequireType(typeof(Transform))] public AssetManagerRef powerup_scRespawnEffectPrefab;	

}
