/*
 * Serializable JsonParamBase subclass holding access token strings, a user id, an initialized flag
 * and regist_type.
 */
namespace Param.Network
{
	[System.Serializable]
	public class AccessTokenInfomation : JsonParamBase
	{
		public string access_token;
		public string access_token_secret;
		public string user_id;
		public bool is_initialized;
		public int regist_type;
	}
}
