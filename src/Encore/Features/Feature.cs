using System;
using System.Linq;

namespace Encore.Features
{
    public static class Feature
    {
        /// <summary>
        /// A feature is on when ENCORE_FEATURES names it (a comma-separated list), off otherwise.
        /// </summary>
        public static bool IsEnabled(string feature)
        {
            string enabled = Environment.GetEnvironmentVariable("ENCORE_FEATURES") ?? string.Empty;
            return enabled.Split(',', StringSplitOptions.TrimEntries).Contains(feature);
        }
    }
}
