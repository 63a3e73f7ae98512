/*
 * Starts an iTween move of this object by the relative offset posMoveTo_ over moveTime_ seconds
 * with the chosen easing, going back and forth when isPingPong_ is set and running once otherwise.
 */
using UnityEngine;

public class GAttachment_Move : MonoBehaviour {
	[SerializeField] private Vector2 posMoveTo_;
	[SerializeField] private bool isPingPong_;
	[SerializeField] private float moveTime_ = 1.0f;
	[SerializeField] private iTween.EaseType easeType_ = iTween.EaseType.linear;

	///////////////////////////////////////////////////////////////////////////////////////////////
	// Initialize methods.

	/// <summary>
	/// 初期化を行います。Start()にて1回呼ばれます。
	/// </summary>
	void Start(){
		Initialize();
	}

	/// <summary>
	/// 移動の初期化を行います。
	/// </summary>
	public void Initialize(){
		var loopType = isPingPong_ ? iTween.LoopType.pingPong : iTween.LoopType.none;
		iTween.MoveBy( gameObject, iTween.Hash( "x", posMoveTo_.x, "y", posMoveTo_.y, "time", moveTime_, "loopType", loopType, "easetype", easeType_ ) );
	}
}
