/*
 * Returns the unnormalised cross product of edges p0->p1 and p1->p2, e.g. (2,0,0)×(0,2,0) =
 * (0,0,4).
 */
using System.Windows.Media.Media3D;

namespace Weldalio.UI.Controls
{
    public static class ArithmeticHelper
    {
        public static Vector3D CalNormal(Point3D p0, Point3D p1, Point3D p2)
        {
            Vector3D v0 = new Vector3D(p1.X - p0.X, p1.Y - p0.Y, p1.Z - p0.Z);
            Vector3D v1 = new Vector3D(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z);
            return Vector3D.CrossProduct(v0, v1);
        }
    }
}
