using System;

namespace Param
{
	/// <summary>
	/// 問合わせ情報を返す 
	/// </summary>
	[Serializable]
	public class InquiryInfo : JsonParamBase
	{
		/// <summary>
		/// Mail addresses shown in the inquiry form.
		/// </summary>
		public string mail_address_request;			//  申請するメールアドレス
		public string mail_address_other;			//  その他(セキュリティログイン無効)のメールアドレス
	}
}
