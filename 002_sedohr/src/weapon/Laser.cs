using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SedohrProcessorLib;
using melnefen.graphics;
using melnefen.physics;
using rhodes.input;
using rhodes.audio;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics;

namespace sedohr.weapon
{
    /// <summary>
    /// Laser weapon made of a fixed chain of beam segments that trail the gun, each one placed
    /// using a rotation sampled further back in time so a swinging gun bends the beam into a
    /// sweeping arc.
    /// </summary>
    class Laser : Weapon
    {
        /// <summary>
        /// Holds ROTATION_QUEUE_MULTIPLE * NUMBER_OF_LASER_BEAM_SEGMENTS past rotations while
        /// firing; every frame enqueues one and dequeues one, so the length stays fixed after the
        /// first press.
        /// </summary>
        Queue<float> rotationQueue = new Queue<float>();
        List<Vector2> laserBeamParticleList = new List<Vector2>();

        // laser constants
        const bool ENABLE_FULL_ROTATION = true;
        const int NUMBER_OF_LASER_BEAM_SEGMENTS = 60;               // the number of segments draw for each laser beam (30 good for testing
        const float LASER_COOLDOWN = 2.0f;                          // time before a player can use its laser weapon again
        const float LASER_DURATION = 2.0f;                          // length of time a player can continously fire the laser weapon (basically how long laser beam segments are deactivated)
        /// <summary>
        /// With 60 segments the queue holds 16 * 60 = 960 rotations.
        /// </summary>
        const int ROTATION_QUEUE_MULTIPLE = 16;                     // defines the number of queued up angles which are used for determining the rotation of each laser beam segment    
        /// <summary>
        /// Segments step back through the queue by this amount, so 60 segments read 60 * 4 = 240
        /// entries, which is a quarter of the 960-entry queue.
        /// </summary>
        const int ROTATION_QUEUE_SUBTRACTION = 4;                   // must be exactly one quarter of ROTATION_QUEUE_MULTIPLE
        const int MAX_LASER_BEAM_SEGMENT_DISTANCE = 40;             // represents the maximum distance a laser beam segement is away from the ship

        Vector2 currentRotationVector;                              // stores the current rotation vector of which all laser beam segments are positioned at, was required to prevent the spray from wobbling
        bool playerJustSpawned = true;                              // a boolean to indicate whether a button is required to be released before a player can use its laser weapon
        int laserBeamSegmentDistance = 0;                           // indicates the relative distance away from the ship a laser beam segment is
        Vector2 oppositeOriginalRotationVector = Vector2.Zero;      // required to monitor the first position rotation so the laser beam can be redrawn at that location if the player is full rotating the weapon
        Dictionary<string, LaserBeam> laserBeamDictionary;          // stores the laser beam parts (segments) which are fired from the end of the gun
        public List<Vector2> LaserBeamParticleList
        {
            get { return laserBeamParticleList; }
        }
        public Dictionary<string, LaserBeam> LaserBeamDictionary
        {
            get { return laserBeamDictionary; }
        }
        protected SpriteMap laserBeamSpriteMap;                     // used to provide a single sprite map for all larger beam parts it is required to write over the sprite manager's internal spritemap name, so it uses this one instead
        Vector2 segmentRotationVector = Vector2.Zero;               // the newest sement rotation used for comparison against the previous rotation so the spray graphics can be streached out to form a solid spray 


        public Laser(PlayerIndex playerIndex)
            : base(playerIndex)
        {
            weaponName = "laser player" + ((int)playerIndex + 1);
            weaponGenre = weaponType.LASER;

            // load up the sprite manager with the weapon sprite;
            weaponSprite = melnefen.graphics.SpriteManager.getSingleton.load(weaponName, "assets/sprites/laserWeapon");

            // get the sprite map for our laser beam segments
            laserBeamSpriteMap = melnefen.graphics.SpriteResourceManager.getSingleton.load("assets/sprites/laserBeam");

            // generate the laser beam segments and add to dictionary
            laserBeamDictionary = new Dictionary<string, LaserBeam>();
            // Segment keys are weaponName plus index, e.g. "laser player1" + "0" gives "laser
            // player10"; createLaserBeam depends on weaponName keeping the "laser player" form.
            for (int i = 0; i < NUMBER_OF_LASER_BEAM_SEGMENTS; i++)
                laserBeamDictionary.Add(weaponName + i, createLaserBeam(i));

            // load constant variable with static variables within this class
            cooldownAmount = LASER_COOLDOWN;
            weaponDuration = LASER_DURATION;

            // Segments start inactive so nothing is drawn or collides until the fire button is
            // first pressed.
            foreach (LaserBeam laserBeamSegment in laserBeamDictionary.Values)
            {
                laserBeamSegment.deactivate();
            }

            previouslyPressingWeaponButton = false;
            playerJustSpawned = true;   // a boolean to indicate whether a button is required to be released before a player can use its laser weapon

            this.Visible = false;
        }

        /// <summary>
        /// Called every frame with the fire button state and the gun pose; also keeps the weapon
        /// sprite on the gun whether or not the beam is firing.
        /// </summary>
        public override void update(float elapsedTime, bool press, Vector2 position, float rotation)
        {
            // if the player has just respawned, ensure the player has released the laser weapon button before allowing it to be used
            if (playerJustSpawned)
            {
                // After a spawn or a destroyLaserBeam, a button still held down is ignored until
                // it has been released once, so holding fire through death does not start a beam
                // on respawn.
                if (!press)
                    playerJustSpawned = false;
            }
            else
            {
                // Rising edge of the fire button: reset the beam and fill the queue with the
                // current rotation.
                if (press && !previouslyPressingWeaponButton)
                {
                    // start the laser beam segments, distance is used to generate the segments at their correct distances
                    laserBeamSegmentDistance = 0;

                    // store the oppostite original rotation position so the laser beam can be reset
                    float recoilRotation = rotation + MathHelper.Pi;
                    oppositeOriginalRotationVector.X = (float)Math.Cos(recoilRotation);
                    oppositeOriginalRotationVector.Y = (float)Math.Sin(recoilRotation);

                    // enqueue a whole lot of repeated original rotations so the laser beam is smoothly drawn (it may appears jagged until the queue is flush)
                    for (int i = -ROTATION_QUEUE_MULTIPLE * NUMBER_OF_LASER_BEAM_SEGMENTS; i < 0; i++)
                        rotationQueue.Enqueue(rotation);

                    // play the laser sound fx
                    AudioManager.getSingleton.playSoundFX("laser");

                    // activate laser beam segments at present position
                    foreach (LaserBeam laserBeamSegment in laserBeamDictionary.Values)
                    {
                        laserBeamSegment.Active = true;
                    }
                }

                // player has stopped pressing the laser button
                if (!press && previouslyPressingWeaponButton)
                {
                    // Releasing the button clears the queue and sets playerJustSpawned, so the
                    // next press has to be a fresh press once the button is up.
                    destroyLaserBeam();
                }

                // queue up the rotations for when a decision is made on whether the taret is reset or swung around
                rotationQueue.Enqueue(rotation);
                // Dequeue runs every frame even when not firing, so the queue has to be non-empty
                // here; the fill on the rising edge is what keeps it from throwing on the first
                // frame after a release.
                rotationQueue.Dequeue();

                // player wishes to fire a laser beam
                if (press)
                {
                    // ensure the laser segment distance is smooth
                    if (laserBeamSegmentDistance < MAX_LASER_BEAM_SEGMENT_DISTANCE)
                        laserBeamSegmentDistance++;

                    // inspect the rotation queue, refresh it every quarter increment, as this is how many laser segments there are
                    float[] queue = rotationQueue.ToArray();
                    // Walks backwards from the newest rotation: segment 0 uses the newest angle
                    // and segment k uses the angle from 4k frames ago.
                    int rotationIndex = queue.Length - 1, step = 0;
                    Vector2 segmentPositionVector = Vector2.Zero;
                    bool firstLaserBeam = false;

                    foreach (LaserBeam laserBeamSegment in laserBeamDictionary.Values)
                    {
                        float currentRotation = queue[rotationIndex];
                        segmentRotationVector.X = (float)Math.Cos(currentRotation);
                        segmentRotationVector.Y = (float)Math.Sin(currentRotation);
                        // Positions accumulate, so each segment sits laserBeamSegmentDistance
                        // further along its own direction than the one before; at the maximum of
                        // 40 the tip is 60 * 40 = 2400 units out if all angles match.
                        segmentPositionVector += laserBeamSegmentDistance * segmentRotationVector;
                        Vector2 focalPosition = position + segmentPositionVector;

                        // Only the first segment found inactive is reactivated on a frame;
                        // firstLaserBeam then stops any others from being restarted that frame.
                        laserBeamSegment.update(elapsedTime, focalPosition, currentRotation, firstLaserBeam);

                        // set the next laserbeam segment to activate once the first has deactivated when the player holds down the fire button
                        if (!laserBeamSegment.Active && !firstLaserBeam)
                        {
                            firstLaserBeam = true;
                            laserBeamSegment.Active = true;
                        }

                        // add the new vector position to the vector list to ensure the laser spray will have its correct size and shape
                        if (laserBeamSegment.Active)
                            laserBeamParticleList.Add(focalPosition);

                        // modify the render index
                        rotationIndex -= ROTATION_QUEUE_SUBTRACTION;
                        step++;
                    }
                }

                // using this once to prevent continously playing a laser noise the whole time the fire button is held down
                previouslyPressingWeaponButton = press;
            }

            this.weaponSprite.Position = position;
            this.weaponSprite.Rotation = rotation;
        }

        /// <summary>
        /// Given "laser player1", playerTag is "player1" and weaponTag is "laser", so the name is
        /// "player1 projectile&lt;id&gt; laser"; Hull checks for "projectile" in this tag to spot
        /// laser hits.
        /// </summary>
        private LaserBeam createLaserBeam(int uniqueId)
        {
            // get the name of the laserbeam segment
            string playerTag = weaponName.Substring(weaponName.LastIndexOf('p'));
            string weaponTag = weaponName.Substring(0, weaponName.LastIndexOf(' '));
            string name = playerTag + " projectile" + uniqueId + " " + weaponTag;

            // load the sprite for the laserbeam
            Sprite laserBeamSprite = melnefen.graphics.SpriteManager.getSingleton.load(name, laserBeamSpriteMap);

            // generates rectangle physics object
            Body laserBeamPhysicsBody = BodyFactory.Instance.CreateRectangleBody(PhysicsManager.getSingleton.PhysicsSimulator,
                laserBeamSprite.Width, laserBeamSprite.Height, 1.0f);

            laserBeamPhysicsBody.IsStatic = false;

            List<Geom> geomList = new List<Geom>();
            // This produces the collision space for the projectile matching it to the sprite size
            Geom laserBeamCollisionGeom = GeomFactory.Instance.CreateRectangleGeom(PhysicsManager.getSingleton.PhysicsSimulator, laserBeamPhysicsBody, laserBeamSprite.Width, laserBeamSprite.Height); ;
            laserBeamPhysicsBody.Tag = laserBeamCollisionGeom.Tag = name;
            laserBeamCollisionGeom.CollisionEnabled = true;
            // Collisions are detected for damage, but the beam does not push anything it touches.
            laserBeamCollisionGeom.CollisionResponseEnabled = false;
            geomList.Add(laserBeamCollisionGeom);

            // combine body and geom and add to projectile
            PhysicsBody physicsBody = PhysicsManager.getSingleton.addPhysicsBody(name, laserBeamPhysicsBody, geomList);

            return new LaserBeam(name, laserBeamSprite, physicsBody, this.playerNum);
        }

        /// <summary>
        /// Hides every segment and resets firing state; also called on death so the beam does not
        /// stay drawn.
        /// </summary>
        public void destroyLaserBeam()
        {
            foreach (LaserBeam laserBeamSegment in laserBeamDictionary.Values)
            {
                laserBeamSegment.deactivate();
            }
            rotationQueue.Clear();
            previouslyPressingWeaponButton = false;
            playerJustSpawned = true;
        }
    }
}
