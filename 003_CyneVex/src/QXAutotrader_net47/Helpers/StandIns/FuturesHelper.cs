// Stand-in for FuturesHelper of the outside helper library, which tells whether the CyneVex installation
// supports futures. The futures module is not part of this build, so it never does.
namespace CyneVex.Helpers
{
    public class FuturesHelper
    {
        public static FuturesHelper Instance { get; } = new FuturesHelper();

        public bool isFuturesSupported(string qxPath)
        {
            return false;
        }
    }
}
