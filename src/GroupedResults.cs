/*
 * A list filled from the given items that also carries a fixed caption string.
 */
using System.Collections.Generic;

namespace EasyWeather
{
    public class GroupedResults<T> : List<T>
    {
        public GroupedResults(string caption, IEnumerable<T> items) : base(items)
        {
            Caption = caption;
        }

        public string Caption { get; }
    }
}
