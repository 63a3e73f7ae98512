using System;

namespace Param
{
	/// <summary>
	/// Home event entry; start and end are ints here, not stamp strings.
	/// </summary>
	[Serializable]
	public class EventData : JsonParamBase
	{
		// イベント情報

		public int event_target_id;
		public int event_type ;
		public int event_start;
		public int event_end ;
		public int event_value ;
	}
}
