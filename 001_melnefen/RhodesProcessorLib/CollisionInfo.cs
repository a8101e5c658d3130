using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace RhodesProcessorLib
{
    /// <summary>
    /// One collision shape (geom) of an entity, placed relative to its body.
    /// </summary>
    public abstract class CollisionInfo
    {
        public Vector2 Offset { get; set; }
        public float RotationOffset { get; set; }
    }

    public class RectangleCollisionInfo : CollisionInfo
    {
        public float Width { get; set; }
        public float Height { get; set; }
    }

    /// <summary>
    /// A circle made as a polygon of Edges sides.
    /// </summary>
    public class CircleCollisionInfo : CollisionInfo
    {
        public float Radius { get; set; }
        public int Edges { get; set; }
    }

    public class PolygonCollisionInfo : CollisionInfo
    {
        public List<Vector2> Vertices { get; set; }
        public float CollisionGridCellSize { get; set; }
    }
}
