using System;

namespace Param
{
	/// <summary>
	/// ユニット削除履歴
	/// </summary>
	[Serializable]
	public class DelUUnitIds : JsonParamBase
	{
		public int id;							//  ユニットID
	}
}
