/*
 * Plain holder for a name and a list of schema info strings.
 */
using System.Collections.Generic;

namespace fastJSON
{
    public sealed class DatasetSchema
    {
        public List<string> Info { get; set; }
        public string Name { get; set; }
    }
}
