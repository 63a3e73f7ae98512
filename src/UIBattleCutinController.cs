/*
 * Drives the battle cut-in sequence, which pauses the battle and shows skill portraits for the
 * player's units, colosseum opponents and group-battle friends. Initialize caches the child
 * UIBattleCutin views and the banner objects. InitializeSet, InitializeSetOpposite and
 * InitializeSetFriend prepare per-unit data and load portrait textures; SetPlay, SetPlayOpposite
 * and SetPlayFriend queue units; Play, PlayOpposite and PlayFriend run the queued animations. The
 * three play coroutines share _isPlaying, so each waits for a running one to finish before it
 * starts. Play and PlayFriend do nothing while the battle is in a gimmick; otherwise each play
 * unpauses the battle at its end, whether or not anything was queued.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CommonDefine;

public class UIBattleCutinController : MonoBehaviour
{
	/// <summary>
	/// Portrait path prefix; the unit id is appended as five digits, so unit 42 loads
	/// _Outside/Texture/MonsterImage/m00042.
	/// </summary>
	private const string FILE_PATH = "_Outside/Texture/MonsterImage/m";
	[SerializeField]private Color FIRE_FONT_COLOR;
	[SerializeField]private Color WOOD_FONT_COLOR;
	[SerializeField]private Color WATER_FONT_COLOR;
	[SerializeField]private Color LIGHT_FONT_COLOR;
	[SerializeField]private Color DARK_FONT_COLOR;

	/// <summary>
	/// Static table of element font colors that Initialize fills at indexes 0 to 4 in the order of
	/// the five serialized fields above; it is shared by all instances and nulled in OnDestroy.
	/// </summary>
	public static Color[] _FONT_COLORS = new Color[5];

	/// <summary>
	/// True while Play, PlayOpposite or PlayFriend is running; each of them waits on it before
	/// starting, which keeps cut-ins from overlapping.
	/// </summary>
	public bool _isPlaying{ get; private set; }
	/// <summary>
	/// True once SetPlay has queued at least one slot, and until Play finishes and resets the
	/// count.
	/// </summary>
	public bool IsToCutin{ get{ return _cutinNum > 0; } }

	private UIPanel _panel;
	private UITweener[] _tweens;
	private UISprite _fade_sprite;
	private GameObject[] _objects;
	private UIBattleCutin[] _cutins;
	/// <summary>
	/// Per-slot data filled by InitializeSet, indexed by slot number and sized to the number of
	/// child cutin views.
	/// </summary>
	private CutinData[] _cutin_datas;
	/// <summary>
	/// Together with _toThrowIndex this forms the queue: _toThrowIndex holds slot numbers in call
	/// order, and only its first _cutinNum entries are live.
	/// </summary>
	private int _cutinNum;
	private int[] _toThrowIndex;

	private Part_Battle _part_battle;
	/// <summary>
	/// Cache of opponent and friend cut-in data, one entry per unit id, shared by the opposite and
	/// friend paths.
	/// </summary>
	private List<CutinData> _opposite_cutins;
	/// <summary>
	/// Opponent unit ids queued for PlayOpposite; duplicates are kept.
	/// </summary>
	private List<int> _oppositeIndex;
	/// <summary>
	/// Maps a friend id (auid) to the unit ids queued for that friend.
	/// </summary>
	private Dictionary<int ,List<int>> _friend_index;

	//colosseumの演出用
	private GameObject _m_attack;
	private GameObject _e_attack;
	private UISprite _m_sprite;
	private UISprite _e_sprite;
	private UITweener[] _m_tweens;
	private UITweener[] _e_tweens;
	private Transform _m_transform;
	private Transform _e_transform;
	/// <summary>
	/// Banner start positions are recorded in Initialize so every play can put the banner back
	/// after its tween has moved it.
	/// </summary>
	private Vector3 _m_base_pos;
	private Vector3 _e_base_pos;
	[SerializeField]private Color _COLOSSEUM_MY_COLOR = new Color(0.01176f, 0.03137f, 0.1608f);
	[SerializeField]private Color _COLOSSEUM_OPPOSITE_COLOR = new Color(0.2588f, 0.0f, 0.02354f);

	//GrouprBoss用演出
	private GameObject _f_attack;
	private UILabel _f_label;
	private UITweener[] _f_tweens;
	private Transform _f_transform;

	public void Initialize()
	{
		_FONT_COLORS = new Color[5];
		_FONT_COLORS[0]= FIRE_FONT_COLOR;
		_FONT_COLORS[1]= WOOD_FONT_COLOR;
		_FONT_COLORS[2]= WATER_FONT_COLOR;
		_FONT_COLORS[3]= LIGHT_FONT_COLOR;
		_FONT_COLORS[4]= DARK_FONT_COLOR;
		_part_battle = Part_Battle.instance;
		_panel = GetComponent<UIPanel>();
		// Every child UIBattleCutin becomes a display slot, and the arrays below take its count as
		// their length, so slot numbers at or beyond the child count are ignored by InitializeSet
		// and SetPlay.
		_cutins = GetComponentsInChildren<UIBattleCutin>();
		_objects = new GameObject[_cutins.Length];
		for(int i = 0; _cutins.Length > i; i++)
		{
			_cutins[i].Initialize();
			_objects[i] = _cutins[i].gameObject;
			_objects[i].SetActive(false);
		}
		_cutin_datas = new CutinData[_cutins.Length];
		_toThrowIndex = new int[_cutins.Length];
		_cutinNum = 0;
		_fade_sprite = transform.FindChild("fade_sprite").GetComponent<UISprite>();
		_tweens = _fade_sprite.GetComponents<UITweener>();
		// The fade tweens stay paused until a play starts them.
		NGUITweenUtility.Pause(_tweens , "");

		//colosseum専用///
		_m_transform = this.transform.FindChild("m_attack");
		_m_base_pos = _m_transform.position;
		_m_attack = _m_transform.gameObject;
		_m_sprite = _m_attack.GetComponent<UISprite>();
		_m_tweens = NGUITweenUtility.GetTweeners(_m_attack,"");
		NGUITweenUtility.Pause(_m_tweens,"");
		_m_attack.SetActive(false);
		
		_e_transform = this.transform.FindChild("e_attack") ;
		_e_base_pos = _e_transform.position;
		_e_attack = _e_transform.gameObject;
		_e_sprite = _e_attack.GetComponent<UISprite>();
		_e_tweens = NGUITweenUtility.GetTweeners(_e_attack,"");
		NGUITweenUtility.Pause(_e_tweens,"");
		_e_attack.SetActive(false);

		//GroupBoss専用////////
		_f_transform = this.transform.FindChild("user_Label");
		_f_attack = _f_transform.gameObject;
		_f_label = _f_attack.GetComponent<UILabel>();
		_f_tweens = NGUITweenUtility.GetTweeners(_f_attack,"");
		NGUITweenUtility.Pause(_f_tweens,"");
		_f_attack.SetActive(false);
		// The panel stays off until a play has something to show.
		_panel.enabled = false;
	}

	/// <summary>
	/// Stores skill name, element and master-data traits for a slot, then loads its portrait.
	/// Without master data, rarity stays 0 and flip_flag stays false. tex is set only in the load
	/// callback, so the caller should finish this coroutine before Play.
	/// </summary>
	public IEnumerator InitializeSet(int slot_num ,Element elem , string skillname , int unit_id)
	{
		if(slot_num < _cutin_datas.Length)
		{
			_cutin_datas[slot_num] = new CutinData();
			_cutin_datas[slot_num].elm = elem;
			_cutin_datas[slot_num].name = skillname;
			_cutin_datas[slot_num].m_unit_id = unit_id;
			Param_m_unit m_unit = MasterData.getUnitData(unit_id);
			_cutin_datas[slot_num].rarity = 0;
			if(m_unit != null)
			{
				_cutin_datas[slot_num].flip_flag = m_unit.flip_flag > 0 ;
				_cutin_datas[slot_num].rarity = m_unit.rarity;
			}
			yield return Loader.Instance.load<Texture2D>(FILE_PATH+unit_id.ToString("00000"),( Texture2D t ) => {
				_cutin_datas[slot_num].tex = t;
			});
		}
	}

	/// <summary>
	/// Queues a slot once; a slot already among the first _cutinNum entries is ignored. For
	/// example, SetPlay(2), SetPlay(0), SetPlay(2) leaves [2, 0] with _cutinNum 2, and Play shows
	/// slot 2 first.
	/// </summary>
	public void SetPlay(int slot_num)
	{
		if(slot_num < _cutin_datas.Length)
		{
			for(int i = 0; i < _cutinNum; i++)
			{
				if(_toThrowIndex[i] == slot_num)
				{
					return;
				}
			}
			_toThrowIndex[_cutinNum] = slot_num;
			_cutinNum ++;
		}
	}

	public IEnumerator Play()
	{
		// In a gimmick the queue is left untouched and the battle is not paused.
		if(_part_battle._codedData.is_in_gimmick)
		{
			yield break;
		}

		while(_isPlaying)
		{
			yield return 0;
		}
		if(0 < _cutinNum)
		{
			_panel.enabled = true;
			_isPlaying = true;
			// The battle stays paused until the end of this coroutine.
			_part_battle.SetPause(true);
			Sound.Instance.playSe(eSe.b_se44,true);
			if(Part_Battle.eState.Colosseum == _part_battle._saveData.state)
			{
				_fade_sprite.color = _COLOSSEUM_MY_COLOR;
				// Colosseum and group battle record each queued unit id in their skilled list;
				// those lists are cleared at the end of this coroutine.
				for(int i = 0;i < _cutinNum;i ++)
				{
					ColosseumDataManager.instance._thisTraffic.skilled_m_units.Add(_cutin_datas[_toThrowIndex[i]].m_unit_id);
				}
			}else if(Part_Battle.eState.GroupBattle == _part_battle._saveData.state)
			{
				for(int i = 0;i < _cutinNum;i ++)
				{
					GroupBattleDataManager.instance._this_side._traffic.skilled_m_units.Add(_cutin_datas[_toThrowIndex[i]].m_unit_id);;
				}
			}
			NGUITweenUtility.Play(_tweens , "in");
			if(Part_Battle.eState.Colosseum == _part_battle._saveData.state)
			{
				_m_attack.SetActive(true);
				_m_transform.position = _m_base_pos;
				_m_sprite.color = Color.white;
				NGUITweenUtility.Play(_m_tweens , "in");
				// The colosseum banner tween finishes before any portrait appears.
				while(NGUITweenUtility.IsPlaying(_m_tweens , ""))
				{
					yield return 0;
				}
			}else if(Part_Battle.eState.GroupBattle == _part_battle._saveData.state)
			{
				_f_attack.SetActive(true);						
				_f_transform.position = new Vector3(450,0);
				_f_transform.localScale= Vector3.one;
				_f_label.alpha = 1;
				// Group battle shows the player's own name with a fixed suffix, plays the label
				// tween to the end, then hides the label.
				_f_label.text = GetServer_UserDataMng.GetUserData().name + "　の攻撃" ;							
				NGUITweenUtility.Play(_f_tweens , "in");
				while(NGUITweenUtility.IsPlaying(_f_tweens , ""))
				{
					yield return 0;
				}
				_f_attack.SetActive(false);

			}

			// Queue position i picks cutin view i, not the view matching the slot number. Starts
			// are 0.4 s apart and 0.8 s more is added after the last, so three cut-ins take 2.0 s
			// before the fade-out begins.
			for(int i = 0; i< _cutinNum; i++)
			{
				_objects[i].SetActive(true);
				StartCoroutine(_cutins[i].Play(_cutin_datas[_toThrowIndex[i]].elm,
					_cutin_datas[_toThrowIndex[i]].name,
					_cutin_datas[_toThrowIndex[i]].tex,
					_cutin_datas[_toThrowIndex[i]].rarity,
					_cutin_datas[_toThrowIndex[i]].flip_flag,
					false))
				;
				yield return new WaitForSeconds(0.4f);
			}
			yield return new WaitForSeconds(0.8f);
			Sound.Instance.stopSe(eSe.b_se44);
			NGUITweenUtility.Play(_tweens , "out");
			if(Part_Battle.eState.Colosseum == _part_battle._saveData.state)
			{
				NGUITweenUtility.Play(_m_tweens , "out");
			}
			// Both the fade and the banner tweens have to end before the banner is hidden and the
			// queue is reset.
			while(NGUITweenUtility.IsPlaying(_tweens , ""))
			{
				yield return 0;
			}
			while(NGUITweenUtility.IsPlaying(_m_tweens , ""))
			{
				yield return 0;
			}
			_m_attack.SetActive(false);

			// Resetting the count empties the queue, so IsToCutin turns false.
			_cutinNum = 0;
		}
		//処理が全て終了後行う
		if(Part_Battle.eState.Colosseum == _part_battle._saveData.state)
		{
			// The skilled lists are cleared even when nothing was queued.
			ColosseumDataManager.instance._thisTraffic.skilled_m_units.Clear();
		}else if(Part_Battle.eState.GroupBattle == _part_battle._saveData.state)
		{
			GroupBattleDataManager.instance._this_side._traffic.skilled_m_units.Clear();
		}
		// This also runs after an empty queue, so every path except the gimmick exit unpauses the
		// battle and releases _isPlaying.
		_part_battle.SetPause(false);
		_isPlaying = false;
		_panel.enabled = false;
		yield break;
	}

	/// <summary>
	/// Caches an opponent unit's cut-in data once per unit id, taking element, rarity, flip flag
	/// and normal-skill name from master data; without master data the name stays empty. This also
	/// creates _oppositeIndex, so it has to run before SetPlayOpposite.
	/// </summary>
	public IEnumerator InitializeSetOpposite(int m_unit_id)
	{
		if(_opposite_cutins == null)
		{
			_opposite_cutins = new List<CutinData>();
		}
		if(_oppositeIndex == null)
		{
			_oppositeIndex = new List<int>();
		}
		if(_opposite_cutins.Exists(a=>a.m_unit_id == m_unit_id))
		{
			yield break;
		}
		Param_m_unit m_unit = MasterData.getUnitData(m_unit_id);
		CutinData add = new CutinData();
		add.m_unit_id = m_unit_id;
		add.name = string.Empty;
		if(m_unit != null)
		{
			add.rarity = m_unit.rarity;
			add.elm = (Element)m_unit.attribute;
			add.flip_flag = m_unit.flip_flag > 0 ;
			add.name = MasterData.getUnitSkillData(m_unit.normal_skill_no).name;
		}
		yield return Loader.Instance.load<Texture2D>(FILE_PATH+m_unit_id.ToString("00000"),( Texture2D t ) => {
			add.tex = t;
		});
		// The entry is added only after the texture load finishes.
		_opposite_cutins.Add(add);
	}

	/// <summary>
	/// Registers the friend id even when the unit is already cached, so SetPlayFriend is accepted
	/// for that friend; the unit data goes into the same cache as opponents.
	/// </summary>
	public IEnumerator InitializeSetFriend(int auid ,int m_unit_id)
	{
		if(_opposite_cutins == null)
		{
			_opposite_cutins = new List<CutinData>();
		}
		if(_friend_index == null)
		{
			_friend_index = new Dictionary<int, List<int>>();
		}
		if(!_friend_index.ContainsKey(auid))
		{
			_friend_index.Add(auid,new List<int>());
		}

		if(_opposite_cutins.Exists(a=>a.m_unit_id == m_unit_id))
		{
			yield break;
		}
		Param_m_unit m_unit = MasterData.getUnitData(m_unit_id);
		CutinData add = new CutinData();
		add.m_unit_id = m_unit_id;
		add.name = string.Empty;
		if(m_unit != null)
		{
			add.rarity = m_unit.rarity;
			add.elm = (Element)m_unit.attribute;
			add.flip_flag = m_unit.flip_flag > 0 ;
			add.name = MasterData.getUnitSkillData(m_unit.normal_skill_no).name;
		}
		yield return Loader.Instance.load<Texture2D>(FILE_PATH+m_unit_id.ToString("00000"),( Texture2D t ) => {
			add.tex = t;
		});
		_opposite_cutins.Add(add);
	}

	/// <summary>
	/// Queues by unit id with no duplicate check, so a repeated id plays twice.
	/// </summary>
	public void SetPlayOpposite(int m_unit_id)
	{
		_oppositeIndex.Add(m_unit_id);
	}

	/// <summary>
	/// Unlike Play and PlayFriend, this has no gimmick check, and it uses the opponent fade color
	/// and the opponent banner.
	/// </summary>
	public IEnumerator PlayOpposite()
	{
		while(_isPlaying)
		{
			yield return 0;
		}
		if(0 < _oppositeIndex.Count)
		{
			_panel.enabled = true;
			_isPlaying = true;
			_part_battle.SetPause(true);
			Sound.Instance.playSe(eSe.b_se44,true);
			_fade_sprite.color = _COLOSSEUM_OPPOSITE_COLOR;
			NGUITweenUtility.Play(_tweens , "in");
			_e_attack.SetActive(true);
			_e_transform.position = _e_base_pos;
			_e_sprite.color = Color.white;
			NGUITweenUtility.Play(_e_tweens , "in");
			while(NGUITweenUtility.IsPlaying(_e_tweens , ""))
			{
				yield return 0;
			}
			// Each queued id is matched against the cache. An id with no cached entry shows
			// nothing but still takes its 0.4 s, and queue position i again picks cutin view i.
			for(int i = 0; i< _oppositeIndex.Count; i++)
			{
				foreach(var data in _opposite_cutins)
				{
					if(data.m_unit_id != _oppositeIndex[i])
					{
						continue;
					}
					_objects[i].SetActive(true);
					StartCoroutine(_cutins[i].Play(data.elm,
						data.name,
						data.tex,
						data.rarity,
						data.flip_flag,
						true))
					;
					break;
				}
				yield return new WaitForSeconds(0.4f);
			}
			yield return new WaitForSeconds(0.8f);
			Sound.Instance.stopSe(eSe.b_se44);
			NGUITweenUtility.Play(_tweens , "out");
			NGUITweenUtility.Play(_e_tweens , "out");

			while(NGUITweenUtility.IsPlaying(_tweens , ""))
			{
				yield return 0;
			}

			while(NGUITweenUtility.IsPlaying(_e_tweens , ""))
			{
				yield return 0;
			}
			_e_attack.SetActive(false);


		}
		// The queue is cleared whether or not anything played.
		_oppositeIndex.Clear();
		_isPlaying = false;
		_panel.enabled = false;
		_part_battle.SetPause(false);
		yield break;
	}

	/// <summary>
	/// Ignored for a friend id that was not registered through InitializeSetFriend.
	/// </summary>
	public void SetPlayFriend(int auid,int m_unit_id)
	{
		if(_friend_index.ContainsKey(auid))
		{
			_friend_index[auid].Add(m_unit_id);
		}
	}

	/// <summary>
	/// Plays one friend's queued units under a label showing that friend's name. PlayRoutine is
	/// awaited, so the label tween and the final fade both end before the code moves on.
	/// </summary>
	public IEnumerator PlayFriend(int friend_auid , string friend_name)
	{
		if(_part_battle._codedData.is_in_gimmick)
		{
			yield break;
		}

		while(_isPlaying)
		{
			yield return 0;
		}
		if(_friend_index.ContainsKey(friend_auid) && 0 < _friend_index[friend_auid].Count)
		{
			_panel.enabled = true;
			_isPlaying = true;
			_part_battle.SetPause(true);
			Sound.Instance.playSe(eSe.b_se44,true);
			NGUITweenUtility.Play(_tweens , "in");

			_f_attack.SetActive(true);						
			_f_transform.position = new Vector3(450,0);
			_f_transform.localScale= Vector3.one;
			_f_label.alpha = 1;
			_f_label.text = friend_name.ToString() + "　の攻撃" ;
			yield return StartCoroutine(NGUITweenUtility.PlayRoutine(_f_tweens,"in"));
			_f_attack.SetActive(false);

			for(int i = 0; i< _friend_index[friend_auid].Count; i++)
			{
				foreach(var data in _opposite_cutins)
				{
					if(data.m_unit_id != _friend_index[friend_auid][i])
					{
						continue;
					}
					_objects[i].SetActive(true);
					StartCoroutine(_cutins[i].Play(data.elm,
						data.name,
						data.tex,
						data.rarity,
						data.flip_flag,
						true))
					;
					break;
				}
				yield return new WaitForSeconds(0.4f);
			}
			yield return new WaitForSeconds(0.8f);
			Sound.Instance.stopSe(eSe.b_se44);
			yield return StartCoroutine(NGUITweenUtility.PlayRoutine(_tweens , "out"));
			// Only this friend's queue is cleared, and only after it has played; a gimmick exit
			// keeps it.
			_friend_index[friend_auid].Clear();
		}
		_isPlaying = false;
		_panel.enabled = false;
		_part_battle.SetPause(false);
		yield break;
	}

	/// <summary>
	/// Per-unit cut-in payload that is passed to UIBattleCutin.Play.
	/// </summary>
	private class CutinData
	{
		public int m_unit_id;
		public int rarity;
		public Element elm;
		public string name;
		public Texture tex;
		public bool flip_flag;
	}
	/// <summary>
	/// Initialize rebuilds the static color table, so clearing it here only drops the shared
	/// reference.
	/// </summary>
	private void OnDestroy()
	{
		_FONT_COLORS = null;
	}


}
