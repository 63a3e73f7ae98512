/*
 * Colosseum group battle version of the friend result popup. After the base setup, it overwrites
 * the title and reuses the weight label to show either the opponent's rank or the unit's weight.
 * Its friendRoutine overload puts a number into text_label before running the base routine.
 */
using UnityEngine;
using System.Collections;

public class MenuParts_ResultFriendColosseumGroupBattle : MenuParts_ResultFriend
{
	public override IEnumerator InitializeParts( Hashtable args )
	{
		// Activated first because Unity cannot start a coroutine on an inactive object, and the
		// base initialisation runs as one.
		gameObject.SetActive(true);
		yield return StartCoroutine( base.InitializeParts(args) );

		TextMessage textMsg = TextMessage.Instance;

		UILabel title_label = commonWindow_.Find("title_label").GetComponent<UILabel>();
		if( title_label != null )
		{
			title_label.text = TextMessage.Instance.getMessage(7351);
		}

		// 999999 is used when no rank is passed.
		int		opponentRank = 999999;
		if( args.ContainsKey("opponent_rank") )
		{
			opponentRank = (int)args["opponent_rank"];
		}


		UILabel opponentRankDrawLabel = commonWindow_.Find("friend_root/Quest_friend_list_tip_02/Line_02/Label_Weinght").GetComponent<UILabel>();
		if( opponentRankDrawLabel != null )
		{
			// With is_ranking, a positive rank fills control code 1 of one message, while zero or
			// below shows a different fixed message. Without it, the label shows the unit weight,
			// or stays empty if the unit or its master data is missing.
			if( args.ContainsKey("is_ranking") )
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
			else
			{
				string		weightStr = string.Empty;
				
				Param.UserUnit		unitData = null;
				if( args.ContainsKey("friend_unit") )
				{
					unitData = args["friend_unit"] as Param.UserUnit;
				}
				
				Param_m_unit	mUnit = null;
				if( unitData != null )
				{
					mUnit = MasterData.getUnitData(unitData.m_unit_id );
				}
				
				if( mUnit != null )
				{
					weightStr = textMsg.castCtrlCode(textMsg.getMessage(511),1,mUnit.weight.ToString());
				}
				
				opponentRankDrawLabel.text = weightStr;
			}
		}
	}

	public IEnumerator friendRoutine( int friendUserNumber )
	{
		UILabel label = commonWindow_.Find("text_label").GetComponent<UILabel>();
		if( label != null )
		{
			label.text = TextMessage.Instance.castCtrlCode(TextMessage.Instance.getMessage(7352), 1, friendUserNumber.ToString());
		}

		yield return StartCoroutine( friendRoutine() );
	}

	protected override void Update()
	{
		base.Update();
	}
}
