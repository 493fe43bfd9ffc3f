/*
 * Declares an empty public class in the application namespace.
 */
namespace VELTATIA
{
    public class Program
    {
    }
}
