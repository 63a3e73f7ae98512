/*
 * Serializable JsonParamBase subclass holding a UUID string and a url string.
 */
namespace Param.Network
{
	[System.Serializable]
	public class UUIDInformation : JsonParamBase
	{
		public string UUID;
		public string url;
	}
}
