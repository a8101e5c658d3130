using System;
using System.Collections.Generic;
using sedohr.objects;
using Microsoft.Xna.Framework.Content;
using melnefen.engine;
using melnefen.graphics;
using Microsoft.Xna.Framework;

namespace sedohr.objects
{
    /// <summary>
    /// This class maintains all objects that exist in the game.
    /// </summary>
    class ObjectManager
    {
        #region Dictionaries
        /// <summary>
        /// Simple Objects
        /// </summary>
        SortedDictionary<String, SimpleObject> _simples;
        public SortedDictionary<String, SimpleObject> Simples
        {
            get { return _simples; }
        }

        /// <summary>
        /// Compound Objects
        /// </summary>
        SortedDictionary<String, CompoundObject> _compounds;
        public SortedDictionary<String, CompoundObject> Compounds
        {
            get { return _compounds; }
        }
        #endregion

        #region Constructors

        public ObjectManager() 
        {
            _simples = new SortedDictionary<String, SimpleObject>();
            _compounds = new SortedDictionary<String, CompoundObject>();
        }
        #endregion

        #region Load Functions
        /// <summary>
        /// Used to load a simple object.
        /// </summary>
        /// <param name="filename">the name of the file for the Xml of the SimpleObject
        /// does not need to be complete path and does not need xml</param>
        /// <returns>The simple object</returns>
        /// 
        public SimpleObject loadSimple(string filename)
        {

            // Cuts from the last '.' onward. Replace removes every occurrence of that substring,
            // not just the trailing one.
            int index = filename.LastIndexOf('.');
            if (index != -1)
            {
                filename = filename.Replace(filename.Substring(index), "");
            }
            // The key is the bare file name, so two different paths that end in the same name
            // count as one object.
            String name = filename.Substring(filename.LastIndexOf('/') + 1);
            // A repeated load returns the cached instance and logs a warning. It does not reload
            // from content.
            if (_simples.ContainsKey(name))
            {
                Console.Error.WriteLine("Object already loaded: " + filename);
                return _simples[name];
            }

            SimpleObject so = GraphicsCore.getSingleton.Content.Load<SimpleObject>(filename);
            _simples.Add(name, so);
            return so;
        }
        #endregion
        #region Updates
        /// <summary>
        /// used to update all simple objects in the scene
        /// </summary>
        /// <param name="elapsedTime">The elapsed time</param>
        public void update(float elapsedTime)
        {
            foreach (SimpleObject so in _simples.Values)
            {
                so.update(elapsedTime);
            }
        }

        /// <summary>
        /// Loads a compound object.
        /// </summary>
        /// <param name="filename">the name of the file for the Xml of the CompoundObject
        /// does not need to be complete path and does not need xml</param>
        /// <returns>The compound object</returns>
        public CompoundObject loadCompound(string filename)
        {
            // As in loadSimple, the key is taken after the extension is cut, so "a/b.xml" is
            // stored under "b".
            int index = filename.LastIndexOf('.');
            if (index != -1)
            {
                filename = filename.Replace(filename.Substring(index), "");
            }
            String name = filename.Substring(filename.LastIndexOf('/') + 1);

            if (_compounds.ContainsKey(name))
            {
                Console.Error.WriteLine("Object already loaded: " + filename);
                return _compounds[name];
            }

            CompoundObject co = GraphicsCore.getSingleton.Content.Load<CompoundObject>(filename);
            // Links the compound back to this manager.
            co.Parent = this;
            _compounds.Add(name, co);
            return co;
        }
        #endregion

        //Add SimpleObject
        public void addSimple(SimpleObject simple)
        {
            // Duplicate names are rejected with a log message, and the first object is kept.
            if (_simples.ContainsKey(simple.Name))
            {
                Console.Error.WriteLine("Object " + simple.Name + " already exists.");
                return;
            }
            _simples.Add(simple.Name, simple);
        }

        public SimpleObject getSimple(String name)
        {
            if (_simples.ContainsKey(name))
            {
                return _simples[name];
            }
            else
            {
                return null;
            }
        }

        public CompoundObject getCompound(String name)
        {
            if (_compounds.ContainsKey(name))
            {
                return _compounds[name];
            }
            else
            {
                return null;
            }
        }

        //Remove Compound object. 
        public void removeCompound(String name)
        {
            // Removing a name that is not present only logs an error. It does not throw.
            if (_compounds.ContainsKey(name))
            {
                _compounds.Remove(name);
            }
            else
            {
                Console.Error.WriteLine("Compound Object " + name + " doesn not exist.");
            }
        }

    }

    /// <summary>
    /// Content reader for compound objects. The read order must match the order the writer
    /// serialized.
    /// </summary>
    class CompoundObjectReader : ContentTypeReader<CompoundObject>
    {

        /// <summary>
        /// Implements the read function to read in a compound Object
        /// </summary>
        /// <param name="input">contentreader for the serializer</param>
        /// <param name="existingInstance">existingInstance of the object</param>
        /// <returns></returns>
        protected override CompoundObject Read(ContentReader input, CompoundObject existingInstance)
        {
            //read in our name
            String name = input.ReadString();
            //load the compound entity
            CompoundEntity compound = EntityManager.getSingleton.loadCompound(input.ReadString());
            //read the map and the number
            Dictionary<String, int> tension = input.ReadObject<Dictionary<String, int>>();
            // A second string-to-int map, read right after the first.
            Dictionary<String, int> health = input.ReadObject<Dictionary<String, int>>();
            System.Console.Out.WriteLine("ljasdlfjaslkfjlksajfljsafljafja");

            //create a new compound with the contents
            return new CompoundObject(name, compound, tension, health);
        }
    }
}
