/*
 * Drives the opponent's HUD in a colosseum battle from the opposite side's traffic. Start
 * registers with the battle's enemy controller, sets the name label and finds the hp slider, the
 * 20 fever stars and the fever effect. Update eases the shown hp toward the received value. While
 * the opponent is in battle or earlier, it also raises the fever display gradually but drops it at
 * once. rebootPanel turns the UIPanel off and on.
 */
using UnityEngine;

public class UIColosseumEnemyUI : MonoBehaviour
{
	Part_Battle _part_battle;
	ColosseumEnemy _controller;
	UIBattleSkillIconManager _skillIcons;

	ColosseumDataManager _dataManager;
	UISlider _hpSlider;
	float _dispHp;

	float _dispFeverLevel;
	UIBattleFeverStar[] _feverStars;
	UITexture _feverEffect;

	UIPanel _ui_panel;

	void Start()
	{
		_part_battle = Part_Battle.instance;
		_controller = _part_battle._colosseumEnemy;
		_controller._ui = this;


		_dataManager = ColosseumDataManager.instance;

		// Without colosseum data, Start stops right after registering with the controller and
		// Update does nothing.
		if (_dataManager == null)
			return;

		_skillIcons = GetComponentInChildren<UIBattleSkillIconManager>();
		StartCoroutine(_skillIcons.UpdateOpposite());

		Transform trans = transform.FindChild("transform");

		UILabel nameLabel = trans.FindChild("name_window").GetComponentInChildren<UILabel>();
		nameLabel.text = _dataManager._oppositeStational._userName;

		Transform guiSprites = trans.FindChild("gauge");

		Transform hp = guiSprites.FindChild("PlayerHP");
		_hpSlider = hp.GetComponent<UISlider>();
		_hpSlider.value = 1f;
		_dispHp = 1f;

		Transform fever = guiSprites.FindChild("Fever_gauge");
		_feverStars = new UIBattleFeverStar[20];
		for (int i = 0; i < 20; ++i)
		{
			// The star children are expected to be named "01" to "20".
			GameObject effGO = fever.FindChild((i + 1).ToString("00")).gameObject;
			effGO.SetActive(true);
			_feverStars[i] = effGO.AddComponent<UIBattleFeverStar>();
			_feverStars[i]._is_colosseum_opposite = true;
		}

		_feverEffect = guiSprites.FindChild("fever_eff").GetComponent<UITexture>();

		_ui_panel = GetComponent<UIPanel>();
	}

	void Update()
	{
		if (_dataManager == null)
			return;

		ColosseumTraffic traffic = _dataManager._oppositeTraffic;
		if (traffic == null)
			return;

		float delta_time = Time.deltaTime;
		float hp = traffic.hp_real;
		// Shown hp moves at most deltaTime per frame, a full bar per second; going from 1.0 to 0.4
		// takes 0.6 seconds.
		if (Mathf.Abs(hp - _dispHp) < delta_time)
			_dispHp = hp;
		else
			_dispHp += Mathf.Sign(hp - _dispHp) * delta_time;

		_hpSlider.value = Mathf.Clamp(_dispHp, 0, 1);
		// Hides the slider's fill entirely at zero.
		if (_hpSlider.value <= 0)
			_hpSlider.foregroundWidget.alpha = 0;
		else
			_hpSlider.foregroundWidget.alpha = 1;

		// States after in_battle (is_lose, finished) freeze the fever display while hp keeps
		// updating.
		if (traffic.state > (int)ColosseumTraffic.eState.in_battle)
			return;

		// Rises 20 levels per second, so an empty 20-star gauge fills in one second; any drop
		// applies at once.
		if (traffic.fever_real > _dispFeverLevel)
			_dispFeverLevel = Mathf.Min(_dispFeverLevel + Time.deltaTime*20, traffic.fever_real);
		else if (traffic.fever_real < _dispFeverLevel)
			_dispFeverLevel = traffic.fever_real;

		float strAlpha = 0;
		strAlpha = UIBattleFeverStar.GetEffectAlpha(_dispFeverLevel, traffic.isInFever, true);
		// The effect shows only during fever or when the gauge is exactly full at 20.
		if (traffic.isInFever || _dispFeverLevel == 20)
			_feverEffect.alpha = strAlpha;
		else
			_feverEffect.alpha = 0;
	}

	public void rebootPanel()
	{
		_ui_panel.enabled = false;
		_ui_panel.enabled = true;
	}
}
