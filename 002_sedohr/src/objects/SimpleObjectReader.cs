/*
 * Content reader that reads an object name and then an entity asset name, in that order. It loads
 * the entity through EntityManager and wraps both in a new SimpleObject.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using melnefen.engine;
using melnefen.graphics;
using melnefen.graphics.particles;
using melnefen.graphics.particles.emitters;

namespace sedohr.objects
{
    class SimpleObjectReader : ContentTypeReader<SimpleObject>
    {
        protected override SimpleObject Read(ContentReader input, SimpleObject existingInstance)
        {
            string name = input.ReadString();
            SimpleEntity simple = EntityManager.getSingleton.loadSimple(input.ReadString());
            return new SimpleObject(name, simple);
        }
    }
}
