/// <summary>
/// Button that draws, through the MUIImage on its object, the texture its style holds for the
/// current button mode. UpdateButtonMode looks up the style field named by GetButtonModeName, so
/// mode names must match MUISimpleButtonStyle field names exactly.
/// </summary>
[UnityEngine.RequireComponent(typeof(MUISpriteBounds))]
[UnityEngine.RequireComponent(typeof(MUIImage))]
public class MUISimpleButton : MUIButton {
	
	public MUISimpleButtonStyle simpleButtonStyle = null;

	public MUIImage muiimage;
	
	/// <summary>
	/// Called from Start and UpdateButtonMode, so the reference is fetched on whichever runs first.
	/// </summary>
	void RefreshMUIImage() {
		if (muiimage == null) {
			muiimage = (MUIImage)GetComponent(typeof(MUIImage));
			if (muiimage == null) {
				GeneratedPlugin.DebugLogError("There should be a MUIImage!");
			}
		}
	}
	
	void SetSoundEvents () {
	}
	
	// Call base Start, set up the required MUIImage references
	public override void Start() {
		base.Start();
		
		RefreshMUIImage();		
		SetSoundEvents();
	}
	
	protected override void UpdateButtonMode() {
		RefreshMUIImage();
		
		if (simpleButtonStyle != null) {
			string propertyName = this.GetButtonModeName();
			System.Reflection.FieldInfo fieldInfo = typeof(MUISimpleButtonStyle).GetField(propertyName);
			MUITextureAsset texture = (MUITextureAsset)fieldInfo.GetValue(simpleButtonStyle);

			if (this.muiimage != null) {
				muiimage.SetImageTexture(texture);
                // Graying follows the disabled state only when the system-wide flag is on.
                if (MUISystem.instance.grayButtonsOnDisable)
                {
                    muiimage.SetGray(isInDisabledState);
                }
			}
		}
	}
	
    public void OnDestroy() {
		simpleButtonStyle = null;
		muiimage = null;
	}
}
