/*
 * Holds one attack's values, captured when the attack is launched, and turns them into an enemy
 * damage result when it lands. Initialize stores the shared battle reference and must run before
 * GetDamageQuantity, which reads its fever flag. GetDamageQuantity scales the attack by skill and
 * combo multipliers, then applies element compatibility, fever and defence. It also resets
 * _scale_rate and updates _last_damage on the instance.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonDefine;

//攻撃用オマケデータ
public class BattleUnitAttackData {
	
	public const float _FEVER_DAMAGE = 1.0f;
	
	/// <summary>
	/// Shared by every instance and set only through Initialize.
	/// </summary>
	private static Part_Battle _part_battle=null;
	
	//攻撃力に対する色別の計数
	private static readonly float[][] _COMPATIBLITY = new float[][]{
		new float[]{1.0f,1.5f,0.5f,1.0f,1.0f},//無
		new float[]{0.5f,1.0f,1.5f,1.0f,1.0f},//火
		new float[]{1.5f,0.5f,1.0f,1.0f,1.0f},//　水
		new float[]{1.0f,1.0f,1.0f,1.0f,1.5f},//　木
		new float[]{1.0f,1.0f,1.0f,1.5f,1.0f},//　光
	};
	
	//実際にダメージを与えるまで間が空く構造上、計算時にステータスが使われないもの
	
	//攻撃力
	public int _attack {get;set;}
	//攻撃の色
	public Element _element = Element.Element_None;
	//攻撃の種族
	public Race_Type _tribal = Race_Type.Race_Type_None;
	//攻撃の大きさ
	public Unit_Size _size = Unit_Size.Unit_Size_None;
	//クリティカル効果(コンボ補正による固定烙印は除く)
	public List<Effect> _effect = new List<Effect>();
	
	//フィーバーでの攻撃かどうか
	public bool _isFever = false;
	//コンボ補正(-1なら初期化のみしていない値、コンボ数と同じ)
	public int _combo = -1;
	
	//特定属性を倒した時に強化される
	public float _kill_value = 1.0f;
	public Element _kill_element = Element.Element_None;
	public Race_Type _kill_tribal;
	
	//敵を倒した時に得られる力(Catで使用)
	public float _powerByDefeatEnemy = 1.0f;
	
	//防御力を無視して固定値分のダメージ(異常状態等では直接指定する)
	public bool _penetrate = false;
	//最大HPに対してのダメージ(例：0.1f=最大HPの10%)
	public float _gravity =0.0f;
	//ダメージ固定値
	public float _damage_value = 1.0f;
	//全体拡散するかどうか
	public bool _spread = false;
	//毒
	public int _poison = -1;//0以上なら状態異常発生
	//かけら加算値
	public int _addFever = 0;
	
	//グラビティー追加比率(威力*UBガイコツnに指定した比率追加)
	public float _scale_rate = 0.0f;
	//恐怖によるターン減少
	public int _add_turn = 0;
	//全体恐怖
	public bool _add_turn_all = false;
	//攻撃名とか
	public string _name = string.Empty;
	
	//何ターン攻撃抑制されるか
	public int _restTurn = 0;
	
	//一度の攻撃で得た与ダメ
	public float _last_damage = 0.0f;
	
	//コンストラクタ
	public BattleUnitAttackData(int attack,Element element,Race_Type tribal,Unit_Size size,Effect effect,bool isFever = false){
		_attack = attack;
		_element = element;
		_tribal = tribal;
		_size = size;
		
		_effect.Add(effect);
		
		_isFever = isFever;
	}
	
	/// <summary>
	/// 相性倍率を返す
	/// </summary>
	/// <returns>The compatibility.</returns>
	/// <param name="unitElm">Unit element.</param>
	/// <param name="enemyElm">Enemy elm.</param>
	public static float GetCompatibility(Element unitElm, Element enemyElm){
		// A None element on either side means no compatibility bonus or penalty.
		if(unitElm == Element.Element_None || enemyElm == Element.Element_None){return 1.0f;}
		
		// Element values start at 1, so each is shifted down to a zero-based index: for example,
		// values 2 and 3 read row 1, column 2, which is 1.5.
		return _COMPATIBLITY[(int)unitElm-1][(int)enemyElm-1];
	}
	
	/// <summary>
	/// 初期化(パーツバトルから参照)
	/// </summary>
	/// <param name="battle">Part_Battle.</param>
	public static void Initialize(Part_Battle battle)
	{
		_part_battle = battle;
		
		BatlleUnitEnchanceData.Initialize();
	}
	
	public EnemyMonstor.Damage GetDamageQuantity(EnemyStateData enemy,int combo, float hp_rate, BattleUnitLeaderSkills leader_skills = null, CraneSkill crane_skills=null)
	{
		float add = 0.0f;
		
		if(_addFever > 0){
			add = _addFever;
		}
		
		// A percentage hit skips every multiplier and defence. For example, _hp_tobe 1000 with
		// _gravity 0.1 gives 100 for both damage values, with a combo count of 1.
		if(_gravity > 0.0f){
			_last_damage = enemy._hp_tobe * _gravity;
			return new EnemyMonstor.Damage((int)_last_damage,(int)_last_damage,1,_element,add);
		}
		
		//攻撃力*倍率*リーダースキル倍率*（スキル倍率*種倍率）
		_last_damage = _attack * _damage_value * leader_skills.GetUnitPowerup(_element,_tribal,_size
		                                     ,hp_rate,_part_battle._codedData.is_fever,enemy._element,enemy._tribe,enemy._size);
		//出力：火、一撃の耐性20%ダウン中なら0.8倍
		//回復：火以外なら-10%
		//HPガン減りの際に適応されるか不明のため、スキル倍率がかかわる与ダメ計算のみに使われているはず
		_last_damage *= leader_skills.GetPowerDownHeal_PowerDown(_last_damage,_element,_tribal,_size);
		
		//上昇...グラビティー
		if(_scale_rate > 0.0f){
			//      2倍　　　　　　　　　　　 極限突破倍率
			_last_damage *= 2*crane_skills.GetGradeupRateGiantBall();
		}
		//一度使ったらリセット(この式がvarで加算でなくrateである理由
		_scale_rate = 0;
		
		//×オートスキルによるパワーアップ倍率(チャージで発動)
		_last_damage *= BatlleUnitEnchanceData.getSelfPowerup(_element,_tribal,_size);
		
		//＝攻撃力Ｃ　andその他補正
		
		//エンハンス加算後の画面表示上の攻撃力
		//コンボ補正 コンボが200を超えた時（インフィニティーコンボ）
		_last_damage *= ComboManager.GetComboPower(Mathf.Max(_combo,combo),crane_skills.GetComboPowerup());
		
		//特定クラスor属性特攻
		if(_kill_element == enemy._element || _kill_tribal == enemy._tribe){
			_last_damage *= _kill_value;
		}
		
		// Keeps a copy taken before element compatibility so that both values can be compared
		// later for the displayed damage.
		float ignore_deffece_dam = _last_damage;
		
		float cmp = GetCompatibility(_element,enemy._element);
		
		//属性特攻
		_last_damage *= cmp;
		
		//FEVER...威力倍
		if(_isFever){
			_last_damage = _last_damage*_FEVER_DAMAGE;
			ignore_deffece_dam *= _FEVER_DAMAGE;
		}
		
		//防御
		if(!_penetrate){
			// Defence is subtracted after the multipliers, and the result never drops below 1.
			_last_damage = Mathf.Max(_last_damage-enemy._deffence,1);
			ignore_deffece_dam = Mathf.Max(ignore_deffece_dam-enemy._deffence,1);
		}
		
		//ラストアタックでパワーアップ
		if(_powerByDefeatEnemy > 1.0f && enemy._hp_tobe < _last_damage){
			_damage_value *= _powerByDefeatEnemy;
			ignore_deffece_dam *= _powerByDefeatEnemy;
		}
		
		//同士討ち対策 敵と与ダメ高い方を表示
		int rea_dam = (int)_last_damage;
		
		// Picks the displayed damage. For example, 100 at cmp 1.5 gives 150, and a defence of 30
		// leaves 120 against 70, so 70 is shown.
		if((cmp > 1.0f && _last_damage > ignore_deffece_dam) ||
		   (cmp < 1.0f && _last_damage < ignore_deffece_dam)){
			rea_dam = (int)ignore_deffece_dam;
		}
		
		//吸収かどうか
		if(enemy._absorb_elm == (int)_element && enemy._absorb_rate > 0.0f){
			// An absorbing enemy gets a negative value that heals it, while rea_dam, fixed
			// earlier, stays positive for display.
			_last_damage = -(int)(_last_damage * enemy._absorb_rate);
		}
		
		//結果を保存(後で再利用する確率が高く、計算過程ではダメージ以外を使わないため)
		EnemyMonstor.Damage result = new EnemyMonstor.Damage((int)_last_damage,rea_dam,ComboManager._combo,_element,add);
		
		// Displayed damage, combo count, element and fever fragment bonus are returned together in
		// one Damage value.
		return result;
	}
}
