/*
 * Tree node for one listed dataset; Child holds the entries inside a feature dataset.
 */
using DALVABEX.Service.Enum;
using System.Collections.Generic;

namespace DALVABEX.Service.Model
{
    public class DataLayer
    {
        public string Name { get; set; }
        public LayerTypeEnum LayerType { get; set; }
        public List<DataLayer> Child { get; set; }
    }
}
