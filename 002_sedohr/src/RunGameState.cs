/*
 * Declares an empty class in the sedohr namespace whose only member is a constructor that does
 * nothing, so it keeps no state and takes part in no calls here.
 */
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Mathematics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using rhodes.audio;
using melnefen.engine;
using melnefen.graphics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;
using rhodes.input;
using melnefen.physics;
using sedohr.player;
using sedohr.weapon;

namespace sedohr
{
    class RunGameState
    {
        public RunGameState()
        {
        }
    }
}
