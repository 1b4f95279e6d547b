using System;
using System.Linq;

namespace Encore.DI
{
    public static class DIContext
    {
        /// <summary>
        /// Creates the object whose class has the given name; internal classes included.
        /// </summary>
        public static object GetObject(string name)
        {
            Type type = typeof(DIContext).Assembly.GetTypes().Single(t => t.Name == name);
            return Activator.CreateInstance(type, true);
        }
    }
}
