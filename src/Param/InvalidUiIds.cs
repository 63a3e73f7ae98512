/*
 * Serializable record whose only field is one int id.
 */
using UnityEngine;
using System;

namespace Param
{
	[System.Serializable]
	public class InvalidUiIds : JsonParamBase
	{
		public int id;			//  ユーザ情報 変更履歴ID 
	}
}
