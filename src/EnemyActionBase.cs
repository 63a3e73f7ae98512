/*
 * Runs one enemy turn action as a temporary component on the enemy's game object. GetAction or
 * GetAction_GroupBattle looks up the action in master data, picks the subclass whose name matches
 * the action type, attaches it and initializes it. Action then shows the action name, optionally
 * flashes the enemy, shows any description and runs the subclass's _Action before removing the
 * component. The static references set by SetVariables and the shared pause flag serve every
 * subclass, so SetVariables must be called before any action plays.
 */
using UnityEngine;
using System.Collections;

public class EnemyActionBase : MonoBehaviour
{
	/// <summary>
	/// Set true when Action starts and false only after _Action finishes, so the battle can poll
	/// whether the action is still playing.
	/// </summary>
	public bool _isOnAction
	{
		get;
		private set;
	}
	protected string _action_description = string.Empty;
	
	private const float _ACTION_TIME = 0.5f;
	private const float _ACTION_NUM = 3f;
	private const float _COLOR_MOVENES = 0.3f;

	/// <summary>
	/// Static: one set of references shared by all action instances, null until SetVariables
	/// assigns them.
	/// </summary>
	protected static BattleEffectController _effectManager;
	protected static CraneSelecter _craneSelecter;
	protected static EnemyActionNameWindow _window;
	/// <summary>
	/// Subclass wait and flight loops check this flag and stop counting time while it is set.
	/// </summary>
	protected static bool _is_paused;

	public static void SetVariables( Part_Battle battle, EnemyActionNameWindow window )
	{
		_effectManager = battle._effectController;
		_craneSelecter = battle._selecter;
		_window = window;
		_is_paused = false;
	}
	public static EnemyActionBase GetAction( int action_id, EnemyMonstor enemy )
	{
		// 行動情報をコピー
		Param_m_quest_enemy_action action = MasterData.getQuestEnemyAction( action_id ).Clone();
		// The enum name of the action type is used as the component name, so it must equal the
		// name of an EnemyActionBase subclass.
		string skill_name = ( (CommonDefine.Enemy_Skill_Type)action.enemy_action_type_id ).ToString();
		EnemyActionBase result_action = enemy.gameObject.AddComponent( skill_name ) as EnemyActionBase;

		return result_action.Initialize( action, enemy );
	}
	//グループバトル用
	public static EnemyActionBase GetAction_GroupBattle( int action_id, EnemyMonstor enemy )
	{
		// 行動情報をコピー
		Param_m_group_battle_enemy_action group_action = MasterData.getGroupBattleEnemyAction( action_id ).Clone();
		// The group battle fields are copied into a fresh quest action record, so subclasses read
		// a single type through _actionData.
		Param_m_quest_enemy_action action = new Param_m_quest_enemy_action();

		action.id = group_action.id;
		action.elemnt = group_action.element;
		action.effective_turn = group_action.effective_turn;
		action.enemy_action_type_id = group_action.action_type;
		action.name = group_action.name;
		action.race = group_action.race;
		action.value_1 = group_action.value_1;
		action.value_2 = group_action.value_2;

		string skill_name = ( (CommonDefine.Enemy_Skill_Type)action.enemy_action_type_id ).ToString();
		EnemyActionBase result_action = enemy.gameObject.AddComponent( skill_name ) as EnemyActionBase;

		return result_action.Initialize( action, enemy );
	}
	public static void SetPause( bool is_pause )
	{
		_is_paused = is_pause;
	}

	protected Param_m_quest_enemy_action _actionData;
	protected Param_m_group_battle_enemy_action _groupbattle_actionData;
	protected EnemyMonstor _enemy;
	protected bool _b_flash;

	private EnemyActionBase Initialize( Param_m_quest_enemy_action actionData, EnemyMonstor enemy )
	{
		_actionData = actionData;
		_enemy = enemy;

		_Initialize();

		return this;
	}
	protected virtual void _Initialize()
	{
	}
	public IEnumerator Action()
	{
		_isOnAction = true;

		// 行動名表示
		if ( _actionData.name != string.Empty )
			yield return StartCoroutine( _window.Play( _enemy._transform.localPosition.x, _actionData.name ) );

		// 点滅
		if ( _b_flash )
			yield return ActionFlash();

		// アクション固有処理
		if ( _action_description != string.Empty )
			yield return StartCoroutine( PlayWindow( _action_description ) );

		yield return StartCoroutine( _Action() );

		_isOnAction = false;
		// Removes only this component, so each instance plays exactly once.
		Destroy( this );
	}
	protected virtual IEnumerator _Action()
	{
		yield break;
	}
	void OnDestory()
	{
		_effectManager = null;
		_craneSelecter = null;
		_window = null;
	}
	protected IEnumerator ActionFlash()
	{
		Sound.Instance.playSe( eSe.b_se36 );

		UITexture enemy_tex = _enemy._texture;
		
		float action_time = _ACTION_TIME;
		// 6π: over the 0.5 s countdown the sine argument falls from 3π to 0, and because the
		// absolute sine repeats every π the texture dims three times, down to 0.7 grey at each
		// peak.
		float f_by = 2 * Mathf.PI * _ACTION_NUM;

		while ( action_time > 0 )
		{
			// Waits one frame before the first color change; this loop uses Time.deltaTime
			// directly and does not check the pause flag.
			yield return null;

			action_time -= Time.deltaTime;

			float updown = _COLOR_MOVENES * Mathf.Abs( Mathf.Sin( f_by * action_time ) );
			enemy_tex.color = new Color( 1 - updown, 1 - updown, 1 - updown );
		}

		// Resets to full color because the last loop frame can leave a slight tint.
		enemy_tex.color = Color.white;
	}
	protected IEnumerator PlayWindow( string str )
	{
		yield return StartCoroutine( _window.Play( _enemy._transform.localPosition.x, str ) );
	}
}
