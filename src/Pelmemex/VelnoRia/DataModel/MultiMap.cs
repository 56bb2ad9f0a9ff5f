using System.Collections;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// A map from a key to the list of all values added under it; an absent key gives null.
    /// </summary>
    public class MultiMap
    {
        private Hashtable table = new Hashtable();

        public void Add(object key, object value)
        {
            ArrayList values = (ArrayList)table[key];
            if (values == null)
            {
                values = new ArrayList();
                table[key] = values;
            }
            values.Add(value);
        }

        public object this[object key]
        {
            get { return table[key]; }
        }
    }
}
