/*
 * Content-pipeline reader that turns a serialized list of EmitterInfo records into a
 * ParticleEngine. For each record it first loads the named sprite map through
 * SpriteResourceManager. It then picks an emitter type from the velocity range and the number of
 * positions, passing the record's timing, rotation, size, speed and color ranges through
 * unchanged.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using melnefen.graphics;
using melnefen.graphics.particles.emitters;
using RhodesProcessorLib;
using Microsoft.Xna.Framework;


namespace melnefen.graphics.particles
{
    public class ParticleReader : ContentTypeReader<ParticleEngine>
    {
        protected override ParticleEngine Read(ContentReader input, ParticleEngine existingInstance)
        {
            List<EmitterInfo> emitterInfoList = input.ReadObject<List<EmitterInfo>>();
            List<Emitter> emitters = new List<Emitter>();

            foreach (EmitterInfo info in emitterInfoList)
            {
                // The sprite map is loaded before the emitter type is chosen, even for records
                // that end up producing no emitter.
                SpriteResourceManager.getSingleton.load(info.Spritemap);

                // Zero minimum and maximum velocity selects an emitter that chooses directions
                // itself: several positions give a SplineEmitter over all of them, and a single
                // position gives a PointEmitter.
                if (info.MinVel == Vector2.Zero && info.MaxVel == Vector2.Zero)
                {
                    if (info.Positions.Count > 1)
                    {
                        // The fourth argument, the maximum frame, is passed as 0 for every emitter
                        // type built here.
                        emitters.Add(new SplineEmitter(info.Positions, info.BlendEffect, info.Spritemap, 0, info.ParticlePersSec, info.ParticleAmount, info.EmitLifetime, info.ParticleLifetime, info.ParticleLifeRandomizer, info.StartRotationRange, info.MinStartRotSpeed, info.MaxStartRotSpeed, info.MinEndRotSpeed, info.MaxEndRotSpeed, info.MinStartSize, info.MaxStartSize, info.MinEndSize, info.MaxEndSize, info.MinStartSpeed, info.MaxStartSpeed, info.MinEndSpeed, info.MaxEndSpeed, info.MinStartColor, info.MaxStartColor, info.MinEndColor, info.MaxEndColor));
                    }
                    else if (info.Positions.Count == 1)
                    {
                        emitters.Add(new PointEmitter(info.Positions[0], info.BlendEffect, info.Spritemap, 0, info.ParticlePersSec, info.ParticleAmount, info.EmitLifetime, info.ParticleLifetime, info.ParticleLifeRandomizer, info.StartRotationRange, info.MinStartRotSpeed, info.MaxStartRotSpeed, info.MinEndRotSpeed, info.MaxEndRotSpeed, info.MinStartSize, info.MaxStartSize, info.MinEndSize, info.MaxEndSize, info.MinStartSpeed, info.MaxStartSpeed, info.MinEndSpeed, info.MaxEndSpeed, info.MinStartColor, info.MaxStartColor, info.MinEndColor, info.MaxEndColor));
                    }
                    else
                    {
                        // A record with no positions is reported on standard error and skipped,
                        // and loading continues with the next record.
                        Console.Error.WriteLine("BAD EMITTER");
                    }
                }
                else
                {
                    // With a nonzero velocity, only single-position records produce an emitter;
                    // records with zero or several positions add nothing and log nothing.
                    if (info.Positions.Count == 1)
                    {
                        // A minimum velocity component above 1, as in (3, 0), selects a
                        // SprayEmitter, which receives only MinVel. Otherwise, as in (0.5, 0.2), a
                        // DirectionalEmitter receives both bounds.
                        if (info.MinVel.X > 1 || info.MinVel.Y > 1)
                        {
                            emitters.Add(new SprayEmitter(info.Positions[0], info.MinVel, info.BlendEffect, info.Spritemap, 0, info.ParticlePersSec, info.ParticleAmount, info.EmitLifetime, info.ParticleLifetime, info.ParticleLifeRandomizer, info.StartRotationRange, info.MinStartRotSpeed, info.MaxStartRotSpeed, info.MinEndRotSpeed, info.MaxEndRotSpeed, info.MinStartSize, info.MaxStartSize, info.MinEndSize, info.MaxEndSize, info.MinStartSpeed, info.MaxStartSpeed, info.MinEndSpeed, info.MaxEndSpeed, info.MinStartColor, info.MaxStartColor, info.MinEndColor, info.MaxEndColor));
                        }
                        else
                        {
                            emitters.Add(new DirectionalEmitter(info.Positions[0], info.MinVel, info.MaxVel, info.BlendEffect, info.Spritemap, 0, info.ParticlePersSec, info.ParticleAmount, info.EmitLifetime, info.ParticleLifetime, info.ParticleLifeRandomizer, info.StartRotationRange, info.MinStartRotSpeed, info.MaxStartRotSpeed, info.MinEndRotSpeed, info.MaxEndRotSpeed, info.MinStartSize, info.MaxStartSize, info.MinEndSize, info.MaxEndSize, info.MinStartSpeed, info.MaxStartSpeed, info.MinEndSpeed, info.MaxEndSpeed, info.MinStartColor, info.MaxStartColor, info.MinEndColor, info.MaxEndColor));
                        }
                    }
                }
            }
            // The engine gets only the emitters actually built, and a new engine is returned
            // rather than filling existingInstance.
            return new ParticleEngine(emitters);
        }
    }
}
