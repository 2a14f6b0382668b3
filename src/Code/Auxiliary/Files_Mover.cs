/*
 * Exposes one instance method that takes a source and a destination path.
 */
namespace Code.Auxiliary
{
    public class Files_Mover
    {
        public void MoveToPath(string source, string destination)
        {
        }
    }
}
