/*
 * Wraps one mutable bool so that every holder of the same instance sees one shared closed flag.
 */
namespace CyneVex.Indicators
{
    public class IsFormClosedClass
    {
        public bool IsFormClosed = false;
    }
}
