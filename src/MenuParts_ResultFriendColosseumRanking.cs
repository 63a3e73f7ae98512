/*
 * Colosseum ranking version of the friend result popup. After the base setup, it replaces the
 * title and shows the opponent's rank in the label that otherwise shows weight.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_ResultFriendColosseumRanking : MenuParts_ResultFriend
{
	public override IEnumerator InitializeParts( Hashtable args )
	{
		gameObject.SetActive(true);
		yield return StartCoroutine( base.InitializeParts(args) );

		TextMessage textMsg = TextMessage.Instance;

		UILabel title_label = commonWindow_.Find("title_label").GetComponent<UILabel>();
		if( title_label != null )
		{
			title_label.text = TextMessage.Instance.getMessage(7350);
		}

		// Without opponent_rank, the default 999999 is positive, so the rank message shows that
		// number; zero or negative ranks use the alternative message.
		int		opponentRank = 999999;
		if( args.ContainsKey("opponent_rank") )
		{
			opponentRank = (int)args["opponent_rank"];
		}

		UILabel opponentRankDrawLabel = commonWindow_.Find("friend_root/Quest_friend_list_tip_02/Line_02/Label_Weinght").GetComponent<UILabel>();
		if( opponentRankDrawLabel != null )
		{
			if(opponentRank > 0)
			{
				opponentRankDrawLabel.text = textMsg.castCtrlCode(textMsg.getMessage(4266),1,opponentRank.ToString());
			}
			else
			{
				opponentRankDrawLabel.text = textMsg.getMessage(4920);
			}
		}
	}
	
	protected override void Update()
	{
		base.Update();
	}
}
