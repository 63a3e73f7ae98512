/*
 * Turns a unit icon into a crane icon. Initialize removes the caption, pin, button and non-crane
 * hang children, shows the plate and brown grid, and points the crane sprite at the crane atlas.
 * InitializeParts reads a UserCrane from the args and looks up its master data and computed
 * parameters; SetCraneIcon then draws the sprite, rarity, cycling slayer icons and lock state. The
 * label setters write different texts into one level label, and updateIconDisplay_crane swaps it
 * with the second label. Methods that read m_crane_ or userCrane_ need InitializeParts to have run
 * with a UserCrane.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MenuParts_IconCrane : MenuParts_IconUnit
{
	private Transform transform_;
	private UISprite sprite_;
	private Param.UserCrane userCrane_;
	private Param_m_crane m_crane_;
	private CalcedUserCraneParam carcedParam_;
	private List<Param_m_crane_slayer> _m_slayer_list_crane = null;


	protected override void Initialize()
	{
		if( isInit_ == true ) return;

		Initialize( null );
		transform_ = transform;

		enumIconType_ = eMenuIconType.Icon_Clane;

		//余計なコンポーネントを削除
		Destroy( transform_.Find( "Caption_L" ).gameObject );
		Destroy( transform_.Find( "Caption_C" ).gameObject );
		Destroy( transform_.Find( "Caption_R" ).gameObject );
		Transform grid = transform_.Find( "BG_Grid" );
		grid.Find( "Grid" ).gameObject.SetActive( false );
		grid.Find( "Grid_plate" ).gameObject.SetActive( true );
		grid.Find( "Grid_Brown" ).gameObject.SetActive( true );
		Destroy( grid.Find( "Pin/Anchor" ).gameObject );
		Destroy( grid.GetComponent<UIButton>() );
		Transform hang = grid.Find( "Hang" );
		Destroy( hang.Find( "String" ).gameObject );
		Destroy( hang.Find( "Item_Root" ).gameObject );
		Destroy( hang.Find( "Monster_Root" ).gameObject );
		hang.Find( "Crane_Root" ).gameObject.SetActive( true );

		SetBGActive( true );
		sprite_ = hang.Find( "Crane_Root/Texture" ).GetComponent<UISprite>();
		sprite_.atlas = MenuManager.craneAtlas_;
	}


	public override void InitializeParts( Hashtable args )
	{
        Initialize();

        // Cleared first so a missing entry leaves the icon with no crane instead of the previous
        // one; the as cast also yields null for a value of another type.
        userCrane_ = null;
		if( null != args )
		{
			userCrane_ = args[ "UserCrane" ] as Param.UserCrane;
		}

		// The slayer icon is hidden up front so an icon without a crane shows none; SetCraneIcon
		// turns it back on when the crane has slayer data.
		if( _slayer_icon_obj != null )
		{
			_slayer_icon_obj.SetActive( false );
		}

		if( userCrane_ == null ) return;

		m_crane_ = MasterData.getCraneData( userCrane_.m_crane_id );
		carcedParam_ = GetServer_UserCraneMng.CalcUserCraneParam( userCrane_.lv, m_crane_ );

		unitLevelLabel_2_.gameObject.SetActive( false );

		SetCraneIcon( userCrane_.m_crane_id );
	}


	public Param.UserCrane getUserCrane()
	{
		return userCrane_;
	}


	public void setUserCrane( Param.UserCrane userCrane )
	{
		userCrane_ = userCrane;
	}


	public Param_m_crane getMCrane()
	{
		return m_crane_;
	}


	public CalcedUserCraneParam getCalcedParam()
	{
		return carcedParam_;
	}


	public void SetCraneIcon( int id )
	{
		// D3 pads the id to three digits: id 7 gives CraneIcon007, and id 123 gives CraneIcon123.
		sprite_.spriteName = "CraneIcon" + id.ToString( "D3" );
		SetCraneRarity();
		DrawRaritySet( true );

		// 属性アイコンの生成
		_m_slayer_list_crane = MasterData.getCraneSlayerData( m_crane_.id );
		_slayer_icon_obj.SetActive( _m_slayer_list_crane.Count > 0 );

		// A changer left by an earlier call is removed so repeated calls don't stack components;
		// the new one starts from the first slayer type, and the rest are appended in list order.
		NGUISpriteSyncChanger changer = _slayer_icon_obj.transform.GetComponent<NGUISpriteSyncChanger>();
		if( changer != null ) Destroy( changer );

		if( _m_slayer_list_crane.Count > 0 )
		{
			changer = _slayer_icon_obj .AddComponent<NGUISpriteSyncChanger> ();
			changer.initialize( GetServer_UserCraneMng.getSlayerIconName( _m_slayer_list_crane[0].slayer_type, true ), 0.2f );
			for( int loop = 1; loop < _m_slayer_list_crane.Count; loop++ )
			{
				changer.addSpriteName( GetServer_UserCraneMng.getSlayerIconName( _m_slayer_list_crane[loop].slayer_type, true ));
			}
		}

		SetIcon_Lock( userCrane_.is_lock == 1 );
	}


	private void SetCraneRarity()
	{
		partsRarity_.setRarity( m_crane_.crane_rarity, userCrane_.create_reason_type );
	}


	public override void SetIconSpriteColor( Color color )
	{
		sprite_.color = color;
	}


	public void SetLabelCraneLevel()
	{
		int level = userCrane_.lv;

		Param_m_crane_rarity rarity = MasterData.getCraneRarityData( m_crane_.crane_rarity );
		// Only a level equal to the rarity's max_lv gets message 4341 on its own; any other level
		// shows message 4340 followed by the number, so level 5 appends 5.
		if( level != rarity.max_lv )
		{
			unitLevelLabel_.text = TextMessage.Instance.getMessage( 4340 ) + level;
		}
		else
		{
			unitLevelLabel_.text = TextMessage.Instance.getMessage( 4341 );
		}
	}


	public void SetLabelCraneMasterID()
	{
		unitLevelLabel_.text = TextMessage.Instance.getMessage( 4345 ) + m_crane_.id.ToString();
	}


	public void SetLabelCraneArm()
	{
		// Arm types outside these three cases leave the label text unchanged.
		switch( (CommonDefine.Crane_Arm_Type)m_crane_.crane_arm_type )
		{
			case CommonDefine.Crane_Arm_Type.Crane_Arm_Type_Normal:
				unitLevelLabel_.text = TextMessage.Instance.getMessage( 4342 );
				break;

			case CommonDefine.Crane_Arm_Type.Crane_Arm_Type_Long:
				unitLevelLabel_.text = TextMessage.Instance.getMessage( 4343 );
				break;

			case CommonDefine.Crane_Arm_Type.Crane_Arm_Type_Wide:
				unitLevelLabel_.text = TextMessage.Instance.getMessage( 4344 );
				break;
		}
	}


	public void SetLabel( int value )
	{
		unitLevelLabel_.text = value.ToString();
	}


	public void SetLabelStr( string value )
	{
		unitLevelLabel_.text = value;
	}


	public void updateIconDisplay_crane()
	{
		// Each call swaps which label is enabled: label 1 on and label 2 off becomes label 1 off
		// and label 2 on. Nothing changes unless isDrawLabelPower_ is set.
		if( isDrawLabelPower_ )
		{
			bool flg = unitLevelLabel_.enabled;
			unitLevelLabel_.enabled = !flg;
			unitLevelLabel_2_.enabled = flg;
		}
	}
}
