/*
 * Serializable maintenance status code paired with a message string.
 */
using UnityEngine;
using System;

namespace Param
{
	[System.Serializable]
	public class Maintenance : JsonParamBase
	{
		public int maintenance_status;		//  メンテナンスステータス
		public string message;
	}
}
