/*
 * Builds a 512x512 tutorial mask: an opaque black texture with a scaled circle or square stamped
 * at a given position, plus four box colliders placed around the same rectangle. Awake looks up
 * the "Texture" and "Collider" children, so both must exist before any other call.
 * createMaskTexture starts from a fresh black buffer, while createMaskTextureAdd reads back the
 * current texture and stamps onto it.
 */
using UnityEngine;

public class MenuParts_TutoRefArea : MonoBehaviour
{

	private UITexture uiTex_;
	private BoxCollider[] colliders_;

	[SerializeField]
	private Texture2D maskTexCircle_;
	
	[SerializeField]
	private Texture2D maskTexSquare_;

	private void Awake()
	{
		Transform trans = transform;

		uiTex_ = trans.Find("Texture").GetComponent<UITexture>();
		// All colliders come from one GameObject, so activating or deactivating
		// colliders_[0].gameObject affects every one of them; setMaskCollider indexes four of
		// them.
		colliders_ = trans.Find("Collider").GetComponents<BoxCollider>();
	}

	private void Update()
	{
	}

	public void disableMask()
	{
		uiTex_.gameObject.SetActive( false );
	}

	public void disableCollider()
	{
		colliders_[0].gameObject.SetActive( false );
	}

	public void createMaskTexture( int type, Vector2 pos, Vector2 size )
	{
		uiTex_.gameObject.SetActive( true );

		Texture2D tex;
		if( type == 0 ){
			// Instantiate copies the serialized mask, so the scaling below changes the copy and
			// not the asset; type 0 selects the circle, any other value the square.
			tex = Instantiate( maskTexCircle_ ) as Texture2D;
		}else{
			tex = Instantiate( maskTexSquare_ ) as Texture2D;
		}
		// The stamp is scaled to half the requested size, e.g. size 200x100 gives 100x50;
		// tex.width and tex.height are read after this call, so the copy loop follows the scaled
		// dimensions.
		TextureScale.Bilinear( tex,(int)( size.x * 0.5f ), (int)( size.y * 0.5f ) );
		Color32 [] srcPixels = tex.GetPixels32();

		Texture2D setTex = uiTex_.mainTexture as Texture2D;
		if( setTex == null ){
			setTex = new Texture2D(512,512, TextureFormat.ARGB32, false);
		}

		Color32[] Setpixels;

		Color32 blackColor = new Color32( 0,0,0,255 );
		
		Setpixels = new Color32[512 * 512];

		for( int i = 0; i < Setpixels.Length; i++ ){
			Setpixels[i] = blackColor;
		}

		// Texture centre is 256; pos.y 100 and size.y 100 give 256+50-25 = 281 as the stamp's
		// bottom row. Parts of a stamp reaching past the 512 edge are skipped.
		int pivotPosY = 256 + (int)(pos.y * 0.5f) - (int)(size.y * 0.25f);
		int pivotPosX = 256 + (int)(pos.x * 0.5f) - (int)(size.x * 0.25f);
		for( int y = 0; y < tex.height; ++y ){
			if( pivotPosY + y < 0 || pivotPosY + y >= 512 ) continue;
			int setHeight = ( pivotPosY + y ) * 512;
			
			for( int x = 0; x < tex.width; ++x ){
				int setPosX = pivotPosX + x;
				if( setPosX < 0 || setPosX >= 512 ) continue;
				
				Setpixels[ setHeight + setPosX ] = srcPixels[ y * tex.width + x ];
			}
		}
		
		setTex.SetPixels32( Setpixels );
		setTex.Apply();
		
		uiTex_.mainTexture = setTex;
	}

	/// Same as createMaskTexture, but keeps the pixels already drawn.
	public void createMaskTextureAdd( int type, Vector2 pos, Vector2 size )
	{
		uiTex_.gameObject.SetActive( true );
		
		Texture2D tex;
		if( type == 0 ){
			tex = Instantiate( maskTexCircle_ ) as Texture2D;
		}else{
			tex = Instantiate( maskTexSquare_ ) as Texture2D;
		}
		TextureScale.Bilinear( tex,(int)( size.x * 0.5f ), (int)( size.y * 0.5f ) );
		Color32 [] srcPixels = tex.GetPixels32();
		
		Texture2D setTex = uiTex_.mainTexture as Texture2D;
		if( setTex == null ){
			setTex = new Texture2D(512,512, TextureFormat.ARGB32, false);
		}

		Color32[] Setpixels;
		Setpixels = setTex.GetPixels32();
		
		int pivotPosY = 256 + (int)(pos.y * 0.5f) - (int)(size.y * 0.25f);
		int pivotPosX = 256 + (int)(pos.x * 0.5f) - (int)(size.x * 0.25f);
		for( int y = 0; y < tex.height; ++y ){
			if( pivotPosY + y < 0 || pivotPosY + y >= 512 ) continue;
			int setHeight = ( pivotPosY + y ) * 512;
			
			for( int x = 0; x < tex.width; ++x ){
				int setPosX = pivotPosX + x;
				if( setPosX < 0 || setPosX >= 512 ) continue;
				
				Setpixels[ setHeight + setPosX ] = srcPixels[ y * tex.width + x ];
			}
		}
		
		setTex.SetPixels32( Setpixels );
		setTex.Apply();
		
		uiTex_.mainTexture = setTex;
	}

	public void setMaskCollider( Vector2 pos, Vector2 size )
	{
		colliders_[0].gameObject.SetActive( true );

		// Each center sits 512 units beyond one edge of the rectangle, in the order right, below,
		// above, left; e.g. pos.x 0 and size.x 200 put colliders_[0] at x 612.
		colliders_[0].center = new Vector3( pos.x + size.x * 0.5f +512, pos.y );
		colliders_[1].center = new Vector3( pos.x, pos.y - size.y * 0.5f -512 );
		colliders_[2].center = new Vector3( pos.x, pos.y + size.y * 0.5f +512 );
		colliders_[3].center = new Vector3( pos.x - size.x * 0.5f -512, pos.y );
	}

}
