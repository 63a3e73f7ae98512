/*
 * Serializable result holding a single int success flag for an invite post.
 */
using System;

namespace Param
{
    [Serializable]
    public class PostInviteResult : JsonParamBase
	{
        public int is_success;
    }
}
