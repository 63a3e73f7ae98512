using System;

namespace Param
{
	/// <summary>
	/// Exchange window; open_stamp and close_stamp are ints.
	/// </summary>
	[Serializable]
	public class ExchangeInfo : JsonParamBase
	{
		public int m_exchange_schedule_id;
		public int user_item_point_now;
		public int open_stamp;
		public int close_stamp;
	}

}
