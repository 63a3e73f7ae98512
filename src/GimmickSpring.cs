/*
 * Launches any body inside its trigger, except those on the Crane layer, along a fixed direction
 * at a fixed speed, and starts every GEvent on the same object each time.
 */
using UnityEngine;

/// <summary>
/// ギミック：バネ
/// バネに触れるとその方向に飛ばす
/// </summary>
public class GimmickSpring : MonoBehaviour
{
	[SerializeField]	private Vector2 moveDirection_;				//リVector2 飛ばす方向
	private Vector2 moveDirectionNormalize_;						//リVector2 飛ばす方向の単位行列
	[SerializeField]	private float movePower_;					//リfloat 飛ばす力
	private GameObject objArrow_;									//リGameObject 矢印の情報

	private GEvent[] gimmickTriggerActions_;						//GEvent[] バネが発動した時に実行するギミック情報

	void Start ()
	{
		this.Initialize ();
	}
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize()
	{
		// A zero direction normalizes to zero, so touching bodies would be brought to rest.
		this.moveDirectionNormalize_ = this.moveDirection_.normalized;
		this.gimmickTriggerActions_ = this.gameObject.GetComponents<GEvent>();
		this.objArrow_ = this.transform.GetChild (0).gameObject;
		if (this.objArrow_ != null) {
			// Rotates the first child to match the direction: (0,1) gives 0 degrees and (1,0)
			// gives -90.
			this.objArrow_.transform.eulerAngles = new Vector3(0,0,Mathf.Atan2 (-this.moveDirectionNormalize_.x,this.moveDirectionNormalize_.y)*180/Mathf.PI);
		}
	}

	/// <summary>
	/// 触れた事を検知
	/// </summary>
	/// <param name="coll">Coll.</param>
	private void OnTriggerStay2D(Collider2D coll)
	{
		if (coll.rigidbody2D != null && coll.gameObject.layer != LayerMask.NameToLayer ("Crane")) {
			// Velocity is replaced, not added to, on every physics step of overlap, and the events
			// are started again on each step too.
			coll.rigidbody2D.velocity = this.moveDirectionNormalize_ * this.movePower_;
			if( this.gimmickTriggerActions_ != null && this.gimmickTriggerActions_.Length != 0 ){
				foreach (GEvent gimmick in this.gimmickTriggerActions_)
				{
					StartCoroutine(gimmick.StartTriggerAction());
				}
			}
		}
	}
}
