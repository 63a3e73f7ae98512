/*
 * Plays the scene shown when a unit or a crane is obtained, in two steps that must run in order.
 * startScene sets up the visuals under a white full-screen mask and freezes the animator, then
 * executeScene waits for the mask to fade, runs the animation with sound and lets a click end it
 * early. The fade handle, the chosen sound and the skip button pass between the two steps through
 * fields. A crane model made for the scene lives until the component is disabled.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_GetScene : MenuPartsBase
{
	private FadeMng	menuFadeMng_;
	private Fade_AllMask fade_;
	/// <summary>
	/// Started on the fade manager rather than on this component, and awaited by executeScene so
	/// the animation only starts once the mask fade has finished.
	/// </summary>
	private Coroutine	fadeRoutine_;

	private Animator	animator_;

	private eSe			se_;

	private GameObject	craneObj_;

	private GameObject	buttonObj_;

	void Awake()
	{
		// Needs a child named MenuFadeMng under the ancestor three levels up.
		menuFadeMng_ = transform.parent.parent.parent.Find("MenuFadeMng").GetComponent< FadeMng >();		
		fade_ = menuFadeMng_.getFade( FadeMng.eType.AllMask ) as Fade_AllMask;
		
		// Vector3.back is (0,0,-1), so the part sits at (0,0,-10) in its parent's space.
		transform.localPosition = Vector3.back * 10.0f;

		animator_ = GetComponent< Animator >();
	}

	public IEnumerator startScene( int m_id,bool bUnit )
	{
		Input.enable = false;

		fade_.setColor( Color.white );
		menuFadeMng_.setActive( FadeMng.eType.AllMask, true );

		fadeRoutine_ = menuFadeMng_.StartCoroutine( menuFadeMng_.startFadeIn( FadeMng.eType.AllMask ) );

		string rareColorStr = string.Empty;

		if( bUnit == true )
		{
			Param_m_unit unitData = MasterData.getUnitData( m_id );
			rareColorStr = MenuParts_Result.rareColorStr( unitData.rarity );

			UISprite eggSprite = transform.Find( "bg/Egg/img" ).GetComponent< UISprite >();
			eggSprite.spriteName = "Begg" + rareColorStr;
			eggSprite.MakePixelPerfect();

			UISprite unitSprite = transform.Find( "bg/Monster/img" ).GetComponent< UISprite >();
			MenuManager.unitAtlasManager_.SettingUnitSprite( unitData.id, unitSprite );
			unitSprite.MakePixelPerfect();

			UITexture unitTex = transform.Find ("bg/Monster/img_l" ).GetComponent< UITexture >();
			// The path pads the id to five digits, so id 42 loads "m00042". The texture is
			// assigned in the callback before MakePixelPerfect runs.
			yield return Loader.Instance.load< Texture2D >( "_Outside/Texture/MonsterImage/m" + m_id.ToString( "D5" ), ( Texture2D tex ) => { unitTex.mainTexture = tex; } );
			unitTex.MakePixelPerfect();

			// Rarity is shifted down by 2 and clamped to 0..6. Rarity 5 plays "GetRare03" and
			// rarity 1 plays "GetRare00".
			animator_.Play( "GetRare" + Mathf.Clamp( unitData.rarity - 2 , 0 ,6 ).ToString( "D2" ), 0 , 0.0f );

			buttonObj_ = transform.Find( "Skip_Button" ).gameObject;
		}
		else
		{
			Param_m_crane craneData = MasterData.getCraneData( m_id );
			rareColorStr = MenuParts_Result.rareColorStr( craneData.crane_rarity );

			UISprite capsuleSprite = transform.Find( "bg/capsule/img" ).GetComponent< UISprite >();
			capsuleSprite.spriteName = "Bcapsul" + rareColorStr;
			capsuleSprite.MakePixelPerfect();

			GameObject cranePrefab = null;

			yield return Loader.Instance.load< GameObject >( "_Outside/AssetBundle/Crane/crane" + m_id.ToString( "D3" ), ( GameObject obj ) => { cranePrefab = obj; } );

			// A missing crane asset falls back to crane001 so craneObj_ can still be instantiated.
			if( cranePrefab == null )
			{
				yield return Loader.Instance.load< GameObject >( "_Outside/AssetBundle/Crane/crane001" , ( GameObject obj ) => { cranePrefab = obj; } );
			}

			craneObj_ = Instantiate( cranePrefab ) as GameObject;
			craneObj_.GetComponent< Crane >().SetSceneEffect();
            Utility.setParent( craneObj_, transform.Find("bg/AllCrane_transform/Root_Crane/guide_obj"), true );
			Utility.setLayerChildAll( craneObj_, "NGUIFrontUI" );

			// Removing the joints, rigidbodies and colliders leaves the crane as a display-only
			// model with no 2D physics.
			foreach( Joint2D j in craneObj_.GetComponentsInChildren< Joint2D >( true ) ) { Destroy( j ); }
			foreach( Rigidbody2D r in craneObj_.GetComponentsInChildren< Rigidbody2D >( true ) ) { Destroy( r ); }
			foreach( Collider2D c in craneObj_.GetComponentsInChildren< Collider2D >( true ) ) { Destroy( c ); }

			animator_.Play( "GetCrane_" + Mathf.Clamp( craneData.crane_rarity - 2 , 0 ,6 ).ToString( "D2" ) , 0 , 0.0f );

			buttonObj_ = transform.Find( "bg/BG_transform/BG_Front/Skip_Button" ).gameObject;
		}

		se_ = eSe.g_se1;

		// Only the suffix of the rarity string picks the sound. "_g" and "_gs" share g_jg2, and
		// any other suffix keeps g_se1.
		if( rareColorStr.EndsWith( "_c" ) == true ){ se_ = eSe.g_se2; }
		else if( rareColorStr.EndsWith( "_s" ) == true ){ se_ = eSe.g_jg1; }
		else if( rareColorStr.EndsWith( "_g" ) == true ){ se_ = eSe.g_jg2; }
		else if( rareColorStr.EndsWith( "_gs" ) == true ){ se_ = eSe.g_jg2; }

		buttonObj_.SetActive( true );

        // Waiting one frame lets the animator apply the clip's start before it is frozen until
        // executeScene enables it again.
        yield return null;

		animator_.enabled = false;
	}

	public IEnumerator executeScene()
	{
		yield return fadeRoutine_;

		menuFadeMng_.setActive( FadeMng.eType.AllMask, false );

		fade_.setColor( Color.black );

		Input.enable = true;
		animator_.enabled = true;

		Sound.Instance.playSe( eSe.b_se30 , false , 1.0f );

		float endTime = Time.time + animator_.GetCurrentAnimatorStateInfo( 0 ).length;

		// For the first 2.8 seconds a click ends the scene before the rarity sound plays. After
		// that the sound plays once, and a click still ends it until endTime.
		float seTime = Time.time + 2.8f;
		while( Time.time <= seTime )
		{
			if( Input.GetMouseButtonUp( 0 ) == true )
			{
				Sound.Instance.playSe( eSe.c_se1 , false , 1.0f );
				yield break;
			}

			yield return null;
		}

		Sound.Instance.playSe( se_ , false , 1.0f );

		while( Time.time <= endTime )
		{
			if( Input.GetMouseButtonUp( 0 ) == true )
			{
				Sound.Instance.playSe( eSe.c_se1, false, 1.0f );
				yield break;
			}

			yield return null;
		}

		buttonObj_.SetActive( false );

		while( true )
		{
			if( Input.GetMouseButtonUp( 0 ) == true )
			{
				Sound.Instance.playSe( eSe.c_se1, false, 1.0f );
				yield break;
			}

			yield return null;
		}
	}

	void OnDisable()
	{
		// Only the crane path creates an object, so after a unit scene this is already null.
		if( craneObj_ != null ){ Destroy( craneObj_ ); }
		craneObj_ = null;
	}
}
