using System;

namespace Param
{
	/// <summary>
	/// One downloadable file; hash and size describe the file that is expected.
	/// </summary>
	[Serializable]
	public class DownloadList : JsonParamBase
	{
		public string filename;		//	ダウンロードファイル名
		public string org_name;		//	ダウンロードファイル名
		public string packname;     //	パック名
		public string key;			//	キー
		public int    version;		//	バージョン
		public string hash;			//	ハッシュ値
		public int    size;			//	ファイルサイズ
	}
}
