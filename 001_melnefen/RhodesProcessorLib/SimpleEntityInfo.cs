using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace RhodesProcessorLib
{
    /// <summary>
    /// A simple entity: its sprite, its physics body and the geoms on that body.
    /// CollisionCategories and CollidesWith hold the bits of Farseer's CollisionCategories.
    /// </summary>
    public class SimpleEntityInfo
    {
        public string Name { get; set; }
        public Vector2 Position { get; set; }
        public float Rotation { get; set; }
        public bool Active { get; set; }
        public string SpriteMap { get; set; }
        public bool Cycle { get; set; }
        public string PlayAnimation { get; set; }
        public float Mass { get; set; }
        /// <summary>
        /// Written after Mass; the reader skips it.
        /// </summary>
        public float Unused { get; set; }
        public bool IgnoreGravity { get; set; }
        public bool IsStatic { get; set; }
        public BodyInfo Body { get; set; }
        public bool CollisionEnabled { get; set; }
        public int CollisionCategories { get; set; }
        public int CollidesWith { get; set; }
        public bool CollisionResponseEnabled { get; set; }
        public float FrictionCoefficient { get; set; }
        public List<CollisionInfo> Collisions { get; set; }
    }

    /// <summary>
    /// Writes a simple entity in the order SimpleEntityReader reads it.
    /// </summary>
    [ContentTypeWriter]
    public class SimpleEntityWriter : ContentTypeWriter<SimpleEntityInfo>
    {
        protected override void Write(ContentWriter output, SimpleEntityInfo value)
        {
            output.Write(value.Name);
            output.WriteObject(value.Position);
            output.Write(value.Rotation);
            output.Write(value.Active);
            output.Write(value.SpriteMap);
            output.Write(value.Cycle);
            output.Write(value.PlayAnimation);
            output.Write(value.Mass);
            output.Write(value.Unused);
            output.Write(value.IgnoreGravity);
            output.Write(value.IsStatic);
            output.WriteObject(value.Body);
            output.Write(value.CollisionEnabled);
            // The reader reads these as CollisionCategories objects; a boxed int unboxes to that
            // int-based enum.
            output.WriteObject(value.CollisionCategories);
            output.WriteObject(value.CollidesWith);
            output.Write(value.CollisionResponseEnabled);
            output.Write(value.FrictionCoefficient);
            output.WriteObject(value.Collisions);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "melnefen.engine.SimpleEntityReader, melnefen";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "melnefen.engine.SimpleEntity, melnefen";
        }
    }
}
