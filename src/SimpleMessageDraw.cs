/*
 * Shows message MessageID from TextMessage on this object's UILabel. If TextMessage.Instance is
 * not yet available, it retries every frame from Start.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Original Scripts/Message/SimpleMessage")]
public class SimpleMessageDraw : MonoBehaviour {
	public int MessageID;

	private UILabel label_;

	private bool bSetup_ = false;

	// Use this for initialization
	void Awake () {
		label_ = GetComponent<UILabel>();
		if(label_ == null)return ;
		SetMessage(MessageID);
	}
	IEnumerator Start(){
		if(label_ == null)yield break;

		// The loop ends once SetMessage has found TextMessage.Instance and set bSetup_.
		while(!bSetup_){
			SetMessage(MessageID);
			yield return 0;
		}
	}

	public void SetMessage(int id)
	{
		MessageID = id;
		if(TextMessage.Instance != null)
		{
			label_.text = TextMessage.Instance.getMessage(MessageID);
			bSetup_ = true;
		}
	}
}
