/*
 * Plays a skill cut-in: a band colored by element, the skill label, the monster texture and rarity
 * stars, with Animator triggers chosen by rarity and a separate set for the opposite side.
 * Initialize must run before Play, because it finds the named children, disables both tweens and
 * hides the object. Play returns once the band tween disables itself, then hides the object again.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class UIBattleCutin : MonoBehaviour
{
	/// <summary>
	/// Play indexes this with the element value minus one, so the band and particle color need an
	/// element from 1 to 5.
	/// </summary>
	public static readonly Color[] BAND_COLOR = new[]{
		new Color( 1f, 0.047058824f, 0.047058824f ),	// red
		new Color( 0.23921569f, 0.7490196f, 0.039215688f ),	// green
		new Color( 0.0627451f, 0.70980394f, 0.972549f ),	// blue
		new Color( 1f, 0.8901961f, 0f ),	// yellow
		new Color( 0.84705883f, 0.0627451f, 0.972549f),	// purple
	};
	
	private Transform _band_trans;
	private UISprite _band_sprite;
	private UITweener _band_tween;
	private UITweener _opposite_tween;
	private UITexture _monster;
	private UILabel _label;
	private GameObject _gameobject;
	private ParticleSystem _particle;

	/// <summary>
	/// Keyed by rarity 1 to 8, two rarities per trigger; Play looks the rarity up directly, so any
	/// other rarity throws a KeyNotFoundException.
	/// </summary>
	private static readonly Dictionary<int, string> _ANIM_TRIGGER = new Dictionary<int, string>() {
		{ 1, "uc" },
		{ 2, "uc" },
		{ 3, "self" },
		{ 4, "self" },
		{ 5, "R" },
		{ 6, "R" },
		{ 7, "SR" },
		{ 8, "SR" }
	};
	private static readonly Dictionary<int, string> _O_ANIM_TRIGGER = new Dictionary<int, string>() {
		{ 1, "o_uc" },
		{ 2, "o_uc" },
		{ 3, "opposite" },
		{ 4, "opposite" },
		{ 5, "o_R" },
		{ 6, "o_R" },
		{ 7, "o_SR" },
		{ 8, "o_SR" }
	};

	private Animator _anim;

	List<GameObject> _rarity_stars = new List<GameObject>();
	List<UISpriteAnimationEx> _rearity_eff = new List<UISpriteAnimationEx>();
	UIGrid _riar_grid;

	public void Initialize()
	{
		var trans = transform;
		_opposite_tween = GetComponent<UITweener>();
		_opposite_tween.enabled = false;
		_anim = GetComponent<Animator>();
		_band_trans = trans.FindChild( "band_sprite" );
		_band_sprite = _band_trans.GetComponent<UISprite>();
		_band_tween = _band_trans.GetComponent<UITweener>();
		var riar = trans.FindChild( "Rarity_Set" );
		_riar_grid = riar.GetComponent<UIGrid>();
		// Collects eight stars in the order item_1_1, item_1_2, item_2_1 and so on, so list index
		// i-1 is star i in Play.
		for( int i = 1 ; i <= 4 ; i ++ ){
			for( int j = 1 ; j <= 2 ; j ++ ){
				var star = riar.FindChild( "Rarity_item_" + i + "_" + j ).gameObject;
				_rarity_stars.Add( star );
				_rearity_eff.Add( star.GetComponentInChildren<UISpriteAnimationEx>() );
			}
		}
		_particle = trans.FindChild( "effect_particles").GetComponent<ParticleSystem>();
		_monster = trans.FindChild( "monster" ).GetComponent<UITexture>();
		_label = trans.FindChild( "label_skill" ).GetComponent<UILabel>();
		_band_tween.enabled = false;
		_gameobject = gameObject;
		_gameobject.SetActive( false );
	}

	public IEnumerator Play(
		CommonDefine.Element elem ,
		string skillname ,
		Texture tex ,
		int rarity ,
		bool flip = false ,
		bool opposite = false
		)
	{
		_band_sprite.color = BAND_COLOR[ (int)elem - 1 ];
		_particle.startColor = BAND_COLOR[ (int)elem - 1 ];
		_label.text = skillname;
		_label.applyGradient = true;
		_label.gradientTop = Color.white;
		_label.gradientBottom = UIBattleCutinController._FONT_COLORS[ Mathf.Clamp( (int)elem - 1, 0, 4 ) ];
		_monster.mainTexture = tex;
		// For rarity 5 the first five stars show and the last three hide; every star effect
		// restarts regardless.
		for (int i = 1; i <= 8; i++) {
			_rarity_stars[ i-1 ].SetActive( i <= rarity );
			_rearity_eff[ i-1 ].ResetToBeginning();
		}
		// The grid is enabled only long enough to lay out the visible stars, then disabled again.
		_riar_grid.enabled = true;
		_riar_grid.Reposition();
		_riar_grid.enabled = false;

		_monster.MakePixelPerfect();
		// The texture is mirrored when exactly one of flip and opposite is set; both together
		// cancel out.
		if (flip ^ opposite) {
			_monster.flip = UIBasicSprite.Flip.Horizontally;
		} else {
			_monster.flip = UIBasicSprite.Flip.Nothing;
		}
		Sound.Instance.playSe( eSe.b_se1, false, 1f );

		if( opposite )
		{
			_opposite_tween.enabled = true;
			_opposite_tween.ResetToBeginning();
			_opposite_tween.PlayForward();
		}
		_band_trans.localScale = Vector3.one;
		_band_tween.enabled = true;
		_band_tween.ResetToBeginning();
		_band_tween.PlayForward();

		if (opposite == false) {
			_anim.SetTrigger( _ANIM_TRIGGER[ rarity ] );
		} else {
			_anim.SetTrigger( _O_ANIM_TRIGGER[ rarity ] );
		}

		// The end of the band tween marks the end of the cut-in, whatever state the Animator is
		// in.
		while( _band_tween.enabled ){
			yield return 0;
		}

		_gameobject.SetActive( false );
	}
}
