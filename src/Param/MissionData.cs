/*
 * Serializable mission status: a mission id plus int clear and new flags.
 */
using System;

namespace Param
{
	[Serializable]
	public class MissionData : JsonParamBase
	{
		public int m_mission_id;
		public int is_clear;
        public int is_new;
	}

}
