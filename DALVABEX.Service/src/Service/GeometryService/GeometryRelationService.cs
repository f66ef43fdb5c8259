/*
 * Answers spatial questions about two geometries by casting the first to an ArcObjects operator
 * interface and calling one method on it with the second; no state is kept between calls.
 */
using DALVABEX.Service.IService.IGeometryService;
using ESRI.ArcGIS.Geometry;
using System;
using System.Linq;

namespace DALVABEX.Service.Service.GeometryService
{
    /// <summary>
    /// Thin wrappers over ArcObjects relational and proximity operators; geometryA must implement
    /// them.
    /// </summary>
    public class GeometryRelationService : IGeometryRelationService
    {
        public bool CheckContain(IGeometry geometryA, IGeometry geometryB)
        {
            // If geometryA lacks this interface, as yields null and the next line throws a
            // NullReferenceException instead of an InvalidCastException.
            IRelationalOperator relationO = geometryA as IRelationalOperator;
            // The test is one-way: it asks whether A contains B, so swapping the arguments can
            // change the result.
            return relationO.Contains(geometryB);
        }

        public bool CheckCross(IGeometry geometryA, IGeometry geometryB)
        {
            IRelationalOperator relationO = geometryA as IRelationalOperator;
            return relationO.Crosses(geometryB);
        }

        public bool CheckTouch(IGeometry geometryA, IGeometry geometryB)
        {
            IRelationalOperator relationO = geometryA as IRelationalOperator;
            // Touches is true only when the boundaries meet and the interiors do not.
            return relationO.Touches(geometryB);
        }

        /// <summary>
        /// Returns 0 when the geometries touch or overlap.
        /// </summary>
        public double GetMinDistance(IGeometry geometryA, IGeometry geometryB)
        {
            IProximityOperator proximityOperator = geometryA as IProximityOperator;
            // The distance is in the units of the geometries' coordinates.
            return proximityOperator.ReturnDistance(geometryB);
        }
    }
}
