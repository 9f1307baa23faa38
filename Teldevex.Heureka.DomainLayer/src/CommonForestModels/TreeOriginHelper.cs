/*
 * BreededAllowed is true only for bare-root, containerized or sown origins; null and every other
 * origin give false.
 */
namespace Teldevex.Heureka.DomainLayer.CommonForestModels {
    public class TreeOriginHelper {

        public static bool BreededAllowed(TreeOrigin? origin) {
            if (origin.HasValue) {
                var o = origin.Value;
                if (o == TreeOrigin.BareRoot || o == TreeOrigin.Containerized || o == TreeOrigin.Sown) {
                    return true;
                }
            }
            return false;
        }
    }
}
