// Stand-in for CSIUpdateManager of the outside helper library, which finds the CSI futures data software
// (Windows only). It is never installed here.
namespace CyneVex.Helpers
{
    public class CSIUpdateManager
    {
        public static CSIUpdateManager Instance { get; } = new CSIUpdateManager();

        public bool IsCsiInstalled()
        {
            return false;
        }
    }
}
