/*
 * Hands out one shared GeometryFactory, created on the first call to Instance and returned by
 * every later call.
 */
namespace View3D.Visual3D
{
    public class TheGeometryFactory  
    {
        // lazy singleton
        static GeometryFactory _instance;

        public static GeometryFactory Instance()
        {
            if (_instance == null)
                _instance = new GeometryFactory();
            return _instance;
        }

    }
}
