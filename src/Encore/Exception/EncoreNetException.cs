/*
 * An application error that carries only a message, with no inner exception.
 */
namespace Encore.Exception
{
    public class EncoreNetException : System.Exception
    {
        public EncoreNetException(string message) : base(message)
        {
        }
    }
}
