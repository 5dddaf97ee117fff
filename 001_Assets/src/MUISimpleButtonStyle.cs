/// <summary>
/// Eight texture assets, one per button look; MUISimpleButton picks one by reading the field whose
/// name matches its current mode.
/// </summary>
public class MUISimpleButtonStyle : UnityEngine.ScriptableObject {
	
	public MUITextureAsset Normal;
	public MUITextureAsset Hover;
	public MUITextureAsset Active;
	public MUITextureAsset Disabled;
	public MUITextureAsset ToggledOnNormal;
	public MUITextureAsset ToggledOnHover;
	public MUITextureAsset ToggledOnActive;
	public MUITextureAsset ToggledOnDisabled;
}
