/*
 * Wraps a particle effect's emitter list so the content pipeline can compile it.
 * ParticleEffectWriter writes the list with a single WriteObject call and names the runtime reader
 * and type that load it back.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace RhodesProcessorLib
{
    /// <summary>
    /// A particle effect: the list of its emitters.
    /// </summary>
    public class ParticleEffectInfo
    {
        public List<EmitterInfo> Emitters { get; set; }
    }

    /// <summary>
    /// Writes the emitter list ParticleReader reads.
    /// </summary>
    [ContentTypeWriter]
    public class ParticleEffectWriter : ContentTypeWriter<ParticleEffectInfo>
    {
        protected override void Write(ContentWriter output, ParticleEffectInfo value)
        {
            // WriteObject passes the list to its registered writer, which writes each emitter in
            // list order, so the reader gets them in this order.
            output.WriteObject(value.Emitters);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "melnefen.graphics.particles.ParticleReader, melnefen";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "melnefen.graphics.particles.ParticleEngine, melnefen";
        }
    }
}
