/// <summary>
/// Value key describing a sprite material: textures, text, opaque and gray flags, distance-field
/// thresholds and two colors. Art-sprite constructors set the main texture and flags with gray
/// defaulting to false, and the font constructor sets the control texture, thresholds and colors
/// with isText true. Fields a constructor skips keep their defaults, such as null textures, false
/// flags, zero thresholds and all-zero colors. Both Equals overloads compare all eleven fields,
/// textures with ==. GetHashCode XORs the same fields except isGray, with null textures counting as
/// 0, so descs differing only in gray share a hash but stay unequal.
/// </summary>
public class MUISpriteMaterialDesc
{
	public UnityEngine.Texture2D mainTexture;
	public UnityEngine.Texture2D ctrlTexture;
	public bool isText;
	public bool isOpaque;
	public bool isGray;
	public float distFieldAlphaMin;
	public float distFieldAlphaMax;
	public float distFieldOutlineMin;
	public float distFieldOutlineMax;
	public UnityEngine.Color color;
	public UnityEngine.Color outlineColor;

	// Constructor
	public MUISpriteMaterialDesc()
	{
	}

	// Constructor for art sprite
	public MUISpriteMaterialDesc(UnityEngine.Texture2D mainTex, bool isOpaque)
	{
		this.mainTexture = mainTex;
		this.isText	= false;
		this.isOpaque = isOpaque;
		this.isGray = false;
	}
	
	// Constructor for art sprite
	public MUISpriteMaterialDesc(UnityEngine.Texture2D mainTex, bool isOpaque, bool isGray)
	{
		this.mainTexture = mainTex;
		this.isText	= false;
		this.isOpaque = isOpaque;
		this.isGray = isGray;
	}
	
	// Constructor for Font texture sprite
	public MUISpriteMaterialDesc(UnityEngine.Texture2D mainTexture, UnityEngine.Texture2D ctrlTexture, float alphaMin, float alphaMax, float outlineMin, float outlineMax, UnityEngine.Color color, UnityEngine.Color outlineColor)
	{
        this.mainTexture = mainTexture;
        this.ctrlTexture = ctrlTexture;
		this.distFieldAlphaMin = alphaMin;
		this.distFieldAlphaMax = alphaMax;
		this.distFieldOutlineMin =outlineMin;
		this.distFieldOutlineMax = outlineMax;
		this.color = color;
		this.outlineColor = outlineColor;
		this.isText = true;
	}

	public override bool Equals( object obj )
	{
		if( obj == null ) {
			return false;
		}
					
		MUISpriteMaterialDesc desc = obj as MUISpriteMaterialDesc;
		if( desc == null ) {
			return false;
		}
		
		if( mainTexture == desc.mainTexture 
			&& ctrlTexture == desc.ctrlTexture 
			&& distFieldAlphaMin == desc.distFieldAlphaMin 
			&& distFieldAlphaMax == desc.distFieldAlphaMax 
			&& distFieldOutlineMin == desc.distFieldOutlineMin 
			&& distFieldOutlineMax == desc.distFieldOutlineMax
			&& isText == desc.isText 
			&& this.isOpaque == desc.isOpaque  
			&& isGray == desc.isGray 
			&& color == desc.color 
			&& outlineColor == desc.outlineColor ) {
			return true;
		}
		
		return false;
	}
	
	public bool Equals( MUISpriteMaterialDesc desc )
	{
		if( desc == null){
			return false;
		}
		
		if( mainTexture == desc.mainTexture 
			&& ctrlTexture == desc.ctrlTexture 
			&& distFieldAlphaMin == desc.distFieldAlphaMin 
			&& distFieldAlphaMax == desc.distFieldAlphaMax 
			&& distFieldOutlineMin == desc.distFieldOutlineMin 
			&& distFieldOutlineMax == desc.distFieldOutlineMax
			&& isText == desc.isText 
			&& this.isOpaque == desc.isOpaque
			&& isGray == desc.isGray 
			&& color == desc.color 
			&& outlineColor == desc.outlineColor ) {
			return true;
		}
		
		return false;
	}
	
	public override int GetHashCode()
	{
		int mainTexHash = (mainTexture != null) ? mainTexture.GetHashCode() : 0;
		int ctrlTexHash = (ctrlTexture != null) ? ctrlTexture.GetHashCode() : 0;
		
		return (mainTexHash ^ ctrlTexHash 
			^ distFieldAlphaMin.GetHashCode() 
			^ distFieldAlphaMax.GetHashCode() 
			^ distFieldOutlineMin.GetHashCode()
			^ distFieldOutlineMax.GetHashCode() 
			^ isText.GetHashCode()
			^ this.isOpaque .GetHashCode()
			^ color.GetHashCode() 
			^ outlineColor.GetHashCode());
	}
}
