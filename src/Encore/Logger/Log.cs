using System;

namespace Encore.Logger
{
    public static class Log
    {
        /// <summary>
        /// Writes the error, the type that met it and the exception to standard error.
        /// </summary>
        public static void LogError(string message, System.Exception exception, Type type)
        {
            Console.Error.WriteLine("ERROR {0}: {1}{2}{3}", type.FullName, message, Environment.NewLine, exception);
        }
    }
}
