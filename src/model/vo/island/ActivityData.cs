/*
 * Reads one activity from an XML element: a required id, a reward and type with fallbacks, and
 * every route descendant, keyed by route id. The routes dictionary backs the three lookups.
 * destinations and currentDestinationIndex are not read from XML and must be set before
 * currentDestination is read.
 */
#region Using Directives

using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using model;
using view.components.island;

#endregion

namespace model.vo.island
{
    public class ActivityData
    {
        #region Public
        public ActivityData (XElement data)
        {
            this.data = data;
            // id is required. If the attribute is missing, Attribute returns null and reading
            // Value throws.
            this.id = data.Attribute ("id").Value;
            // A missing reward falls back to "0". A non-integer value throws FormatException.
            this.reward = int.Parse (data.AttributeValueOrDefault ("reward", "0"));
            // The type goes through ActivityEnum.ParseType, which ignores case and turns any
            // string other than "move" into NONE.
            this.type = ActivityEnum.ParseType(data.AttributeValueOrDefault ("type", string.Empty));

            // Routes are collected at any depth below the element. ToDictionary throws
            // ArgumentException if two routes share an id.
            this.routes = data.Descendants("route").Select(b => new RouteData(b)).ToDictionary(d => d.id, d => d);
        }

        public string id{
            get;
            set;
        }

        public int reward{
            get;
            set;
        }

        public ActivityEnum.TYPE type {
            get;
            set;
        }
        #endregion


        // ActivityData API
        public List<RouteData> GetAllRoutes(){
            // Returns a new list, so changing it does not change the routes dictionary.
            return routes.Values.ToList();
        }

        public RouteData GetRoute(string id){
            // The dictionary indexer throws KeyNotFoundException for an id that is not present.
            return routes[id];
        }

        public RouteData GetRandomRoute(VehicleEnum.VEHICLE_CLASS vehicleClass){
            // The routes are first narrowed to those whose vehicleClass matches, and only then is
            // one picked.
            return routes.Where(r => r.Value.vehicleClass == vehicleClass).RandomElement().Value;
        }

        #region Private
        // XML Data
        private XElement data;
        private Dictionary<string, RouteData> routes;

        public List<DestinatinData> destinations {
            get;
            set;
        }

        public int currentDestinationIndex {
            get;
            set;
        }

        public DestinatinData currentDestination{
            get{
                // This indexes the list on every read, so an index outside 0 to Count-1 throws
                // ArgumentOutOfRangeException.
                return destinations[currentDestinationIndex];
            }
        }
        #endregion
    }
}
