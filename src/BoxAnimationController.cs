/*
 * Drives one box's appear, disappear and damage animations through flags that Update turns into
 * animator parameters. The root animator is enabled only while damage, appear or disappear is
 * active. When the front box sits idle, its position is snapped to the origin. A box not in front
 * is parked at (0, -6, 2). Appear and Disappear wait fixed times and position thresholds, then
 * toggle the colliders and the unit controller's renderers. Child "fever" animators run only while
 * the box is front or appearing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoxAnimationController : MonoBehaviour
{
	private BattleUnitController _unitSelector;

	private Transform _transform;

	private Animator _animator;

	/// <summary>
	/// True once the box has fully appeared; Disappear clears it at the start of the hide.
	/// </summary>
	private bool _isFront;

	/// <summary>
	/// Child animators only; the root Animator is filtered out in Initialize.
	/// </summary>
	private Animator[] _feverAnimator;

	private const string DAMAGE = "Damage";

	public bool _is_changing
	{
		get;
		private set;
	}

	private bool _is_damaging;

	private bool _paused_anim_enabled;

	private GameObject _case_cols;

	private GameObject _side_cols;

	private bool _is_appearing;

	private bool _is_disappear;

	private const float DISAPPEAR_TIME = 0.7f;

	private const float APPEAR_TIME = 0.8f;

	private Part_Battle _part_battle;

	public void Initialize(bool isFront, BattleUnitController unitSelector)
	{
		this._part_battle = Part_Battle.instance;
		this._transform = base.transform;
		this._isFront = isFront;
		this._unitSelector = unitSelector;
		// GetComponentsInChildren also returns this object's own Animator, so the loop below
		// removes the root one.
		this._feverAnimator = base.GetComponentsInChildren<Animator>();
		this._animator = base.GetComponent<Animator>();
		this._case_cols = this._transform.FindChild("case_pos/case").gameObject;
		this._side_cols = this._transform.FindChild("case_pos/side_col").gameObject;
		List<Animator> list = new List<Animator>();
		foreach (Animator animator in this._feverAnimator)
		{
			if (animator != this._animator)
			{
				list.Add(animator);
			}
		}
		this._feverAnimator = list.ToArray();
		foreach (Animator animator2 in this._feverAnimator)
		{
			animator2.enabled = false;
		}
		// The back box starts parked where Disappear finishes (y = -6); the front box starts at
		// the origin.
		if (!this._isFront)
		{
			this._transform.localPosition = new Vector3(0f, -6f, 2f);
		}
		else
		{
			this._transform.localPosition = Vector3.zero;
		}
		foreach (Animator animator3 in this._feverAnimator)
		{
			animator3.enabled = false;
		}
		// Every case_model renderer is registered with Part_Battle's shared-material list.
		foreach (Renderer renderer in this._transform.FindChild("case_model").GetComponentsInChildren<Renderer>())
		{
			Part_Battle.instance.AddSharedMaterial(renderer);
		}
		// Starts disabled; Update enables it only while a damage or transition flag is set.
		this._animator.enabled = false;
	}

	public void SetInitializedOff()
	{
		this._case_cols.SetActive(false);
		this._side_cols.SetActive(false);
	}

	private void Update()
	{
		this._animator.SetBool("Appear", this._is_appearing);
		this._animator.SetBool("Disappear", this._is_disappear);
		this._animator.enabled = (this._is_damaging || this._is_appearing || this._is_disappear);
		// Once no animation is running, any drift of the front box is snapped back to exactly the
		// origin.
		if (!this._is_damaging && !this._is_changing && this._isFront && !this._animator.enabled && this._transform.position != Vector3.zero)
		{
			this._transform.position = Vector3.zero;
		}
	}

	public IEnumerator AppearTrigger(bool movable = true)
	{
		Debug.Log("====================called Appear().");
		if (this._isFront)
		{
			Debug.LogWarning("====================called Appear(). but this box is already front.");
		}
		// Appear is started without waiting, so callers who yield on this resume at once; a box
		// already in front is animated again anyway.
		base.StartCoroutine(this.Appear(movable));
		yield break;
	}

	private IEnumerator Appear(bool movable)
	{
		Debug.Log("====================called Appear(). on the Function.");
		this._is_changing = true;
		this._is_appearing = true;
		foreach (Animator anim in this._feverAnimator)
		{
			anim.enabled = true;
		}
		// Waits a frame so Update can set the Appear bool and enable the animator before the timed
		// wait.
		yield return 0;
		yield return new WaitForSeconds(0.8f);
		this._unitSelector.AppearAllRenderer();
		this._case_cols.SetActive(true);
		this._side_cols.SetActive(true);
		// Waits until the animation has lifted the box to y = 0 or above.
		while (this._transform.position.y < 0f)
		{
			yield return 0;
		}
		if (movable)
		{
			this._unitSelector.AppearAllMovable();
		}
		this._is_appearing = false;
		this._isFront = true;
		this._is_changing = false;
		// Flags are cleared first, and after a frame the position is set exactly, since Update
		// disables the animator once no flag is set.
		yield return 0;
		this._transform.position = Vector3.zero;
		Debug.Log("====================called Appear(). finish the Function.");
		yield break;
	}

	public IEnumerator DisappearTrigger()
	{
		Debug.Log("====================called DIsappear().");
		// Waits until no damage, transition or battle pause is active, so hiding never overlaps
		// those.
		while (this._is_damaging || this._is_changing || this._part_battle._isPause)
		{
			yield return 0;
		}
		if (!this._isFront)
		{
			Debug.LogWarning("====================called DIsappear(). but this box is already not front.");
		}
		base.StartCoroutine(this.Disappear());
		yield break;
	}

	private IEnumerator Disappear()
	{
		Debug.Log("====================called DIsappear(). on the Function.");
		this._is_changing = true;
		this._is_disappear = true;
		// Cleared at once, so DamageAction and Update's snapping treat the box as not front during
		// the hide.
		this._isFront = false;
		yield return 0;
		yield return new WaitForSeconds(0.7f);
		this._unitSelector.SetEnableFalse();
		this._case_cols.SetActive(false);
		this._side_cols.SetActive(false);
		// Waits until the animation lowers the box to y = -6 or below, then parks it at (0, -6,
		// 2).
		while (this._transform.position.y > -6f)
		{
			yield return 0;
		}
		foreach (Animator anim in this._feverAnimator)
		{
			anim.enabled = false;
		}
		this._is_disappear = false;
		this._is_changing = false;
		yield return 0;
		this._transform.position = new Vector3(0f, -6f, 2f);
		Debug.Log("====================called DIsappear(). finish the Function.");
		yield break;
	}

	public void SetPause(bool isPause)
	{
		if (this._animator == null)
		{
			return;
		}
		if (isPause)
		{
			// The root animator's state is stored so unpausing restores it exactly. Fever
			// animators are toggled only for the front box.
			this._paused_anim_enabled = this._animator.enabled;
			this._animator.enabled = false;
			if (this._isFront)
			{
				foreach (Animator animator in this._feverAnimator)
				{
					animator.enabled = false;
				}
			}
		}
		else
		{
			this._animator.enabled = this._paused_anim_enabled;
			if (this._isFront)
			{
				foreach (Animator animator2 in this._feverAnimator)
				{
					animator2.enabled = true;
				}
			}
		}
	}

	public IEnumerator DamageAction()
	{
		// Ignored during a transition and for a box that is not in front.
		if (this._is_changing)
		{
			yield break;
		}
		else
		{
			if (this._isFront)
			{
				this._animator.enabled = true;
				this._animator.SetTrigger(BoxAnimationController.DAMAGE);
				this._is_damaging = true;
				// Waits one frame for the trigger to take effect, then waits while the layer-0
				// state is "box_damage".
				yield return 0;
				while (this._animator.GetCurrentAnimatorStateInfo(0).IsName("box_damage"))
				{
					yield return 0;
				}
				this._is_damaging = false;
			}
			yield break;
		}
	}
}
