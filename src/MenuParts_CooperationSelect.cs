/*
 * A cooperation variant of the competition select panel. After the base setup it sets two labels
 * to messages fetched from TextMessage by ID. Before writing each label's text, it removes any
 * SimpleMessageDraw component on that label.
 */
using UnityEngine;

public class MenuParts_CooperationSelect : MenuParts_CompetitionSelect
{
    public override void Initialize(){

		// base.Initialize returns early once initialized, but the relabeling below still runs on
		// every call.
		base.Initialize();

		var transform =	base.transform;

		// テキスト（探すカッコ）
		UILabel labelContinue = transform.FindChild("Grid/01_Random/pos/Random_Label").GetComponent<UILabel>();
		if (labelContinue != null)
		{
			var message = labelContinue.GetComponent<SimpleMessageDraw>();
			// DestroyImmediate removes the component at once, before the text is assigned below.
			if (message != null)
				DestroyImmediate(message);

			labelContinue.text = TextMessage.Instance.getMessage(4219);
		}

		// テキスト（フレンド探すカッコ）
		labelContinue = transform.FindChild("Grid/02_NearFriend/pos/NearFriend_Label").GetComponent<UILabel>();
		if (labelContinue != null)
		{
			var message = labelContinue.GetComponent<SimpleMessageDraw>();
			if (message != null)
				DestroyImmediate(message);

			labelContinue.text = TextMessage.Instance.getMessage(4218);
		}
	}
}
