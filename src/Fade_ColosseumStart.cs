/*
 * Shows a coliseum cut-in panel behind a fading sprite. Awake instantiates the panel under
 * spriteObject_, caches its label, texture and band sprite in static fields, then deactivates this
 * object. SetData fills those cached parts with a name, a loaded monster texture and an attribute
 * colour. Because the cache is static, SetData needs Awake to have run first, and it affects only
 * the most recently awakened instance.
 */
using UnityEngine;
using System.Collections;

public class Fade_ColosseumStart : FadeBase
{
	private const string FILE_PATH = "_Outside/Texture/MonsterImage/m";
	
	[SerializeField]
	private UI2DSprite sprite_;
	
	[SerializeField]
	private GameObject spriteObject_;

	[SerializeField]
	private GameObject oppositePanel_;
	
	private static UILabel _name_label;
	private static UITexture _monster_tex;
	private static UISprite _bg_sprite;
	
	[SerializeField]
	private float FadeInTime = 1.0f;
	[SerializeField]
	private float FadeOutTime = 2.0f;
	
	public static IEnumerator SetData(string name, int m_leader_id)
	{
		_name_label.text = name;
		// The id is zero-padded to five digits, so id 42 becomes m00042 appended to FILE_PATH.
		yield return Loader.Instance.load<Texture2D>(FILE_PATH+(m_leader_id.ToString("00000")), ( Texture2D t )=> {
			_monster_tex.mainTexture = t;
		});
		// The attribute is shifted to a zero-based index and clamped to 0..4, so attribute 1 picks
		// BAND_COLOR[0] and attribute 7 picks BAND_COLOR[4].
		int index = Mathf.Clamp(MasterData.getUnitData(m_leader_id).attribute-1, 0, 4);
		_bg_sprite.color = UIBattleCutin.BAND_COLOR[index];
	}
	
	void Awake()
	{
		GameObject go = NGUITools.AddChild(spriteObject_, (GameObject)Resources.Load("Prefabs/GUI/Battle/Panel_ColiseumCutIn"));
		Transform cut = go.transform.FindChild("cut01_transform");
		_name_label = cut.FindChild("label_skill").GetComponent<UILabel>();
		_monster_tex = cut.FindChild("monster").GetComponent<UITexture>();
		_bg_sprite = cut.FindChild("band_sprite").GetComponent<UISprite>();
		gameObject.SetActive(false);
	}
	
	protected override IEnumerator updateFade()
	{
		float fadeTime = FadeOutTime;
		if(this.toAlpha_ > this.fromAlpha_)
		{
			fadeTime = FadeInTime;
		}
		this.spriteObject_.SetActive(true);
		bFade_ = true;
		Color color = this.sprite_.color;
		yield return 0;
		while (Time.time - startTime_ < fadeTime) {
			_monster_tex.MakePixelPerfect();
			color.a = Mathf.Lerp (this.fromAlpha_, this.toAlpha_, (Time.time - this.startTime_) / fadeTime);
			this.sprite_.color = color;
			yield return null;
		}
		
		color.a = this.toAlpha_;
		this.sprite_.color = color;
		
		if (color.a <= 0)
		{
			this.spriteObject_.SetActive(false);
		}

		bFade_ = false;
	}
}
