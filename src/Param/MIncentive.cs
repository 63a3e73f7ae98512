/*
 * Serializable incentive with id, object type, object id and a count.
 */
using System;

namespace Param
{
	[Serializable]
	public class MIncentive : JsonParamBase
	{
		public int	id;	
		public int	object_type;	
		public int	object_id;	
        public int num;              
	}
}
