// Stand-in for the Photon client's Hashtable (ExitGames.Client.Photon), written from the calls of
// the scripts in src/. Not the maker's code.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>A missing key reads null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }

        internal Hashtable Merge(Hashtable changes)
        {
            Hashtable copy = new Hashtable();
            foreach (KeyValuePair<object, object> change in changes)
                this[change.Key] = copy[change.Key] = change.Value;
            return copy;
        }
    }
}
