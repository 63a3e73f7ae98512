/*
 * Serializable holder for an access token, its secret and a user uuid, with an empty constructor.
 */
using UnityEngine;
using System;

namespace Param
{
	[Serializable]
	public class AccessTokenInfomation : JsonParamBase
	{
		public string access_token;	// アクセストークン
		public string access_token_secret;	// アクセストークン(シークレット)
		public string uuid;	// ユーザのuuid


		public AccessTokenInfomation()
		{

		}

	}
}
