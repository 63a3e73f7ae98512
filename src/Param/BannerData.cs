/*
 * Serializable banner record with id, type code, image, an int value and a URL.
 */
using UnityEngine;

namespace Param
{
	[System.Serializable]
	public class BannerData : JsonParamBase
	{
		// バナー情報

		public int id;
		public int banner_type;
		public string banner_image;
		public int value ;
		public string url ;

	}
}
