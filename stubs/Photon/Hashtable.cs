// Stand-in for Photon's ExitGames.Client.Photon.Hashtable (Photon networking): a dictionary of
// object keys whose indexer gives null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }

        /// <summary>Sets the string keys of props here and drops those set to null, as Photon merges properties.</summary>
        internal void Merge(Hashtable props)
        {
            if (props == null) return;
            foreach (var p in props)
            {
                if (!(p.Key is string)) continue;
                if (p.Value == null) Remove(p.Key); else base[p.Key] = p.Value;
            }
        }
    }
}
