// Stand-in for the Chartboost SDK: CBLocation, a named ad location (one instance per name).
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        static readonly Dictionary<string, CBLocation> locations = new Dictionary<string, CBLocation>();

        readonly string name;

        CBLocation(string name)
        {
            this.name = name;
        }

        /// <summary>The same name always gives the same instance, so locations compare with ==.</summary>
        public static CBLocation locationFromName(string name)
        {
            lock (locations)
            {
                CBLocation location;
                if (!locations.TryGetValue(name, out location))
                {
                    location = new CBLocation(name);
                    locations.Add(name, location);
                }
                return location;
            }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
