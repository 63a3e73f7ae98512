/*
 * Serializable invite state: a code, a count, an int post flag and a URL.
 */
using System;

namespace Param
{
    [Serializable]
    public class InviteInfo : JsonParamBase
	{
        public string invite_code;
        public int invite_count;
        public int is_invite_post;
        public string url;
    }
}
