/*
 * Serializable JsonParamBase subclass for one step of a step gacha, mostly integers; ids, rate,
 * promise_ids and created are held as strings.
 */
using System;

namespace Param {
	[Serializable]
	public class StepGachaSetting : JsonParamBase {
		public int id;
		public int step;
		public int use_corestone_num;
		public int draw_num;
		public int rate_type;
		public string ids;
		public string rate;
		public int production;
		public string promise_ids;
		public int promise_num;
		public int gust_message_id;
		public int info_message_id;
		public int max_step;
		public string created;
	}
}
