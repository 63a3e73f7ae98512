/*
 * Serializable JsonParamBase subclass for one mail: ids, title, subtitle, body text, type, status
 * and a minutes value.
 */
using System;

namespace Param {
	[Serializable]
	public class UserMail : JsonParamBase {
		public int id;
		public int m_incentive_id;
		public string title;
		public string subtitle;
		public string mail_body;
		public int mail_type;
		public int mail_status;
		public int mail_date_minutes;
	}
}
