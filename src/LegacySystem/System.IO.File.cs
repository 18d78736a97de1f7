/*
 * Empty File class placed in the LegacySystem.IO namespace.
 */
namespace LegacySystem
{
    namespace IO
    {
        public class File
        {
        }
    }
}
