/*
 * Shows a pop-up card for a unit. DisplayInfo fills in the name, element, tribe icon, leader
 * skill, normal skill and turns remaining from UnitData and master data, then plays the "in"
 * tweens and waits for them. EndInfo plays "out" and then hides everything. Start must run first
 * because it caches the transform and tweens, pauses the tweens and hides the child card.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIBattleMonsterInfo : MonoBehaviour
{
	#region PROPERTY
	/// <summary>
	/// _isPlay is true from DisplayInfo until EndInfo starts closing. _is_on_display stays true
	/// until the out tween has finished and the object is hidden.
	/// </summary>
	public bool _isPlay{ get; private set; }
	public bool _is_on_display{ get; private set; }
	#endregion

	#region PRIVATE_VARIABLE
	private UITweener[] _tweens		= null;
	private GameObject _child		= null;
	private Transform _transform	= null;
	[ SerializeField ]private UILabel _name				= null;
	[ SerializeField ]private UILabel _skill_ext		= null;
	[ SerializeField ]private UISprite _race_icon		= null;
	[ SerializeField ]private UILabel _skill 			= null;
	[ SerializeField ]private UISprite _element		= null;
	[ SerializeField ]private UILabel _restTurn		= null;
	[ SerializeField ]private int _turnMessageId =	0;

	[ SerializeField ]private UILabel _leader_skill 	= null;
	[ SerializeField ]private UILabel _leader_ext 		= null;
	[ SerializeField ]private UILabel _leader_title 	= null;
	[ SerializeField ]private UILabel _leader_label 	= null;

	/// <summary>
	/// Maps each element to its large icon sprite. An element missing from this table makes the
	/// indexer in DisplayInfo throw KeyNotFoundException.
	/// </summary>
	private Dictionary<CommonDefine.Element,string> iconName = new Dictionary<CommonDefine.Element,string>(){
		{CommonDefine.Element.Element_Fire  , "icon_element_l_fire"},
		{CommonDefine.Element.Element_Wood  , "icon_element_l_wood"},
		{CommonDefine.Element.Element_Water , "icon_element_l_water"},
		{CommonDefine.Element.Element_Light , "icon_element_l_light"},
		{CommonDefine.Element.Element_Darkness ,"icon_element_l_dark"},
		};
	#endregion
	
	#region MonoBehaviour
	
	private void Start()
	{
		_transform = transform;
		
		// tweenの初期化
		_tweens = NGUITweenUtility.GetTweeners( gameObject , string.Empty );
		NGUITweenUtility.Pause( _tweens , string.Empty );

		_child = _transform.FindChild( "monster_info" ).gameObject;
		_child.SetActive( false );
	}
	#endregion	
	
	#region PUBLIC_METHOD
	public IEnumerator DisplayInfo( UnitData unitData , int restTurn , bool is_leader , bool is_friend ){

		_is_on_display = true;
		// Resets the scale in case a tween left it changed. Only the child is activated here, not
		// this object itself.
		_transform.localScale = Vector3.one;
		
		_child.SetActive( true );
		_isPlay = true;
		
		_name.text = unitData.name_;

		_element.spriteName = iconName[ unitData.elementId_ ];
		// Pads the tribe number to two digits, so tribe 3 gives "icon_tribe03".
		_race_icon.spriteName = "icon_tribe" + ((int)unitData.tribal_).ToString("00");
		Param_m_unit mUnit = MasterData.getUnitData( unitData.unitId_ );

		// Chooses the leader label text by message id: 45 for the leader, 46 for a friend, 47 for
		// any other unit.
		if( is_leader ){
			_leader_label.text = TextMessage.Instance.getMessage( 45 );
		}else if( is_friend ){
			_leader_label.text = TextMessage.Instance.getMessage( 46 );
		}else{
			_leader_label.text = TextMessage.Instance.getMessage( 47 );

		}
		
		Param_m_leader_skill mLSkill = MasterData.getLeaderSkillData( mUnit.leader_skill_no );
		_leader_skill.text = mLSkill.name;
		_leader_ext.text = mLSkill.description;
		// The leader skill is shown in white only when it applies (leader or friend); otherwise it
		// is greyed out.
		if( is_leader || is_friend ){
			_leader_title.color = Color.white;
			_leader_skill.color = Color.white;
			_leader_ext.color = Color.white;
		}else{
			_leader_title.color = Color.grey;
			_leader_skill.color = Color.grey;
			_leader_ext.color = Color.grey;
		}
		Param_m_unit_skill mSkill = MasterData.getUnitSkillData( mUnit.normal_skill_no );
		_skill.text = mSkill.name;
		_skill_ext.text = mSkill.description;

		// Negative counts are shown as 0. A count above 1000 blanks the label, so 1001 shows
		// nothing while 1000 shows the formatted message.
		if( restTurn <= 0 )restTurn = 0;

		if( restTurn > 1000 ){
			_restTurn.text = string.Empty;
		}else{
			_restTurn.text = TextMessage.Instance.castCtrlCode( TextMessage.Instance.getMessage( _turnMessageId ) , 1 , restTurn.ToString() );
		}
		
		Sound.Instance.playSe( eSe.s_se5 );
		NGUITweenUtility.Play( _tweens , "in" );
		while( NGUITweenUtility.IsPlaying( _tweens , "in" ) ){
			yield return 0;
		}
	}
	
	public IEnumerator EndInfo(){

		// Returns at once if the card is not showing, so repeated calls do nothing.
		if( ! _isPlay )yield break;
		
		_isPlay = false;
		NGUITweenUtility.Play( _tweens , "out" );
		while( NGUITweenUtility.IsPlaying( _tweens , "out" ) ){
			yield return 0;
		}
		_child.SetActive( false );
		// Deactivates this object, which DisplayInfo does not switch back on.
		gameObject.SetActive( false );
		_is_on_display = false;
		yield break;
	}
	#endregion
}
