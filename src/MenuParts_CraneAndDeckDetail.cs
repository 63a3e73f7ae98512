/*
 * A detail view built on the crane-and-deck select screen. Initialize hides its confirm,
 * left/right and paging controls, so the view shows one crane and a single unit party.
 * SettingDeckSelect loads the crane through the screen's coroutines, builds a party of up to five
 * unit IDs, keeps it as the only deck entry and clears the friend display. OnEnable and OnDisable
 * switch each crane's selectedInMenu flag, and FinalizeParts clears the icons, callbacks and crane
 * objects.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_CraneAndDeckDetail : MenuParts_CraneAndDeckSelect
{
	#region MonoBehaviour functions

	void OnEnable()
	{
		if ( craneDeckData_ == null || craneDeckData_.Length == 0 )
		{
			return;
		}
		
		for( int ii = 0; ii < craneDeckData_.Length; ++ii )
		{
			if( craneDeckData_[ii].craneScript_ != null )
			{
				craneDeckData_[ii].craneScript_.selectedInMenu = false;
				// StartCoroutine runs MenuUpdate up to its first yield straight away, so that
				// first part sees selectedInMenu as false; later frames see true.
				craneDeckData_[ii].craneScript_.StartCoroutine( craneDeckData_[ii].craneScript_.MenuUpdate());
				craneDeckData_[ii].craneScript_.selectedInMenu = true;
			}
		}
	}

	void OnDisable()
	{
		if ( craneDeckData_ == null || craneDeckData_.Length == 0 )
		{
			return;
		}
		
		for( int ii = 0; ii < craneDeckData_.Length; ++ii )
		{
			if( craneDeckData_[ii].craneScript_ != null )
			{
				// Only the flag is cleared here; coroutines started in OnEnable are not stopped.
				craneDeckData_[ii].craneScript_.selectedInMenu = false;
			}
		}
	}

	#endregion
	
	public override void Initialize()
	{
		if ( isInit_ )
		{
			return;
		}
		base.Initialize();

		// 決定、やめるボタンは表示を消す
		if( buttonChallenge_ != null )
		{
			foreach( UIButton obj in buttonChallenge_ )
			{
				obj.gameObject.SetActive( false );
			}
		}

		// 左右の選択ボタンも非表示にする
		transform_.FindChild( "Team_Select/Team_right_Button" ).gameObject.SetActive( false );
		transform_.FindChild( "Team_Select/Team_left_Button" ).gameObject.SetActive( false );

		// プレハブは設定されていないのでNULLチェックしています
		if( labelUnitPageNum_ != null )
		{
			labelUnitPageNum_.gameObject.SetActive( false );
		}

		if( pageUnitIconGrid_ != null )
		{
			pageUnitIconGrid_.gameObject.SetActive( false );
		}

		// プレハブは設定されていないのでNULLチェックしています
		if( labelCranePageNum_ != null )
		{
			labelCranePageNum_.gameObject.SetActive( false );
		}

		// プレハブは設定されていないのでNULLチェックしています
		if( pageCraneIconGrid_ != null )
		{
			pageCraneIconGrid_.gameObject.SetActive( false );
		}
	}

	public override IEnumerator InitializeParts( Hashtable args ){

		Initialize();
	
		// The object is switched on while the base setup runs and switched off afterwards, so the
		// view starts hidden.
		gameObject.SetActive( true );

		yield return StartCoroutine( base.InitializeParts( args ) );

		gameObject.SetActive( false );
	}

	public void SetUserUnitParty( Param.UserUnitParty userUnitParty, Param.UserUnit[] userUnits )
	{
		// Only the first entry is ever added. Once it exists, later calls are ignored, and
		// ChangeUserUnitParty updates entry 0 instead.
		if (unitDeckData_.Count != 0)
			return;

		unitDeckData_.Add(CreateDeckUnitData(userUnitParty, userUnits));
	}

	public void ChangeUserUnitParty(Param.UserUnitParty userUnitParty, Param.UserUnit[] userUnits)
	{
		if (unitDeckData_.Count == 0)
		{
			SetUserUnitParty(userUnitParty, userUnits);
			return;
		}

		ChangeDeckUnitData(unitDeckData_[0], userUnitParty, userUnits);
	}

	/// --------------------------------------------------------------------------------
	/// <summary>
	/// Arguments.
	/// クレーン選択デッキ用.
	/// </summary>
	/// <param name="screen">スクリーンプレハブ（コルーチンを起動する対象）</param>
	/// <param name="crane">表示対象のクレーン.</param>
	/// <param name="units">表示対象のユニットリスト.</param>
	/// --------------------------------------------------------------------------------
	public IEnumerator SettingDeckSelect( MenuScreenBase screen, Param.UserCrane crane, Param.UserUnit[] units )
	{
		gameObject.SetActive(true);

		yield return screen.StartCoroutine( SetCraneData( screen, crane ) );

		yield return screen.StartCoroutine( SettingDeckSelect() );

		Param.UserUnitParty userParty = new Param.UserUnitParty();
		userParty.party_num = 1;
		if (units != null && units.Length > 0)
		{
			// Indexes 0–4 are read directly, so a non-empty units array must have at least five
			// elements; null slots become -1.
			userParty.u_unit_id_1 = (units[0] != null) ? units[0].id : -1;
			userParty.u_unit_id_2 = (units[1] != null) ? units[1].id : -1;
			userParty.u_unit_id_3 = (units[2] != null) ? units[2].id : -1;
			userParty.u_unit_id_4 = (units[3] != null) ? units[3].id : -1;
			userParty.u_unit_id_5 = (units[4] != null) ? units[4].id : -1;

			if (unitDeckData_.Count == 0)
				SetUserUnitParty(userParty, units);
			else
				ChangeUserUnitParty(userParty, units);
		}
		else
		{
			userParty.party_num = 1;
			userParty.u_unit_id_1 = -1;
			userParty.u_unit_id_2 = -1;
			userParty.u_unit_id_3 = -1;
			userParty.u_unit_id_4 = -1;
			userParty.u_unit_id_5 = -1;
		}
		
		// This runs for both branches. When units were given, the entry already exists, so the
		// same party is applied again through ChangeUserUnitParty. With null or empty units, a
		// party of all -1 is applied once.
		if (unitDeckData_.Count == 0)
			SetUserUnitParty(userParty, units);
		else
			ChangeUserUnitParty(userParty, units);

		for (int i = 0; i < unitDeckData_.Count; ++ i) {
			// アイコン描画を無効化
			unitDeckData_[i].unitIcons_[5].SetDrawIcon (false);
			unitDeckData_[i].unitIcons_[5].SetDrawLevel(false);
			unitDeckData_[i].unitIcons_[5].DrawRaritySet(false);

			// フレンドステータス表示を初期化
			unitDeckData_[i].friendLabel_.text = string.Empty;
			unitDeckData_[i].friendSkillLabel_.text = "-";
			unitDeckData_[i].friendSkilNameLabel_.text = string.Empty;
		
			// フレンドアイコンを初期化
			unitDeckData_[i].objUnitTipRoot_.transform.Find("MonsterIcon_Root_F/None").gameObject.SetActive(true);
		}

		requestStartCoroutine();
	}

	public void CraneScrollDisable()
	{
		if( craneSelectScrollView_ != null )
		{
			if( craneSelectScrollView_.enabled )
			{
				craneSelectScrollView_.enabled = false;
			}
		}
	}


	protected override void SetupDisplayData( UserDeckCraneData craneDeckData )
	{
		updateCraneDetailMini();
		if( craneDeckData.userCraneParam_ == null )
		{
			currentUserCraneId_ = 0;
			labelCraneHP_.text = "-";
			labelCraneDefense_.text = "-";
			labelCraneHeal_.text = "-";
			labelCraneName_.text = "-";
			partsRarity_.gameObject.SetActive(false);
		}
		else
		{
			currentUserCraneId_ = craneDeckData.userCraneParam_.id;
			// Each stat is the calculated value plus the extend bonus clamped at zero, so a
			// negative bonus never lowers it; for example, calced_hp 1200 with extend_hp -50 shows
			// 1200.
			labelCraneHP_.text = ( craneDeckData.calcedParam_.calced_hp + Mathf.Max( craneDeckData.userCraneParam_.extend_hp , 0 )).ToString();
			labelCraneDefense_.text = ( craneDeckData.calcedParam_.calced_def + Mathf.Max( craneDeckData.userCraneParam_.extend_def , 0 )).ToString();
			labelCraneHeal_.text = ( craneDeckData.calcedParam_.calced_recovery + Mathf.Max( craneDeckData.userCraneParam_.extend_recovery , 0 )).ToString();
			labelCraneName_.text = craneDeckData.m_crane_.name;
			partsRarity_.gameObject.SetActive(true);
			partsRarity_.setRarity(craneDeckData.m_crane_.crane_rarity , craneDeckData.userCraneParam_.create_reason_type );
			// The x offset shrinks as rarity rises: rarity 3 gives 11 - 16.2 = -5.2.
			partsRarity_.transform.localPosition = new Vector3( 11.0f - ( 5.4f * craneDeckData.m_crane_.crane_rarity ), 0f , 0f );
		}

		// The right sprite is turned off when selectCraneCurrentNum_ equals the number of cranes,
		// and the left one when it equals 1. For example, with 3 cranes at position 3, only the
		// left sprite shows.
		if( selectCraneCurrentNum_ == craneDeckData_.Length )
		{
			spriteSelectButton_[1].enabled = false;
		}
		else
		{
			spriteSelectButton_[1].enabled = true;
		}
		
		if( selectCraneCurrentNum_ == 1 )
		{
			spriteSelectButton_[0].enabled = false;
		}
		else
		{
			spriteSelectButton_[0].enabled = true;
		}
	}
	
	/// --------------------------------------------------------------------------------
	/// <summary>
	/// 終了処理時に実行.
	/// </summary>
	/// --------------------------------------------------------------------------------
	public override void FinalizeParts()
	{
		for( int ii = 0; ii < unitDeckData_.Count; ++ii )
		{
			// Clears the user unit data on the last icon of each deck entry.
			unitDeckData_[ii].unitIcons_[unitDeckData_[ii].unitIcons_.Length-1].SetUserUnitData(null);
		}
		
		buttonCB_CraneHolding = null;
		
		selectCraneCB_ChoiceCrane = null;
		
		if( craneDeckData_ != null )
		{
			for( int ii = 0; ii < craneDeckData_.Length; ++ii )
			{
				// Each crane root object is destroyed and the array is set to null, so OnEnable
				// and OnDisable return early afterwards.
				UnityEngine.Object.Destroy( craneDeckData_[ii].objCraneRoot_ );
			}
			craneDeckData_ = null;
		}
	}
}
