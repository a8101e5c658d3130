/*
 * Content pipeline reader that builds a new Level and fills only its LayerInfo list with the
 * object read from the stream.
 */
#region Using Statements

using System.Collections.Generic;


using Microsoft.Xna.Framework.Content;
#endregion

namespace sedohr
{
    class LevelReader : ContentTypeReader<Level>
    {
        protected override Level Read(ContentReader input, Level existingInstance)
        {
            Level level = new Level();
            level.LayerInfo = input.ReadObject<List<SedohrProcessorLib.LayerInfo>>();
            return level;
        }
    }
}
