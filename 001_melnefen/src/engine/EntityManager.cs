using System;
using System.Collections.Generic;
using melnefen.graphics;


namespace melnefen.engine
{
    /// <summary>
    /// Loads entities through the content manager and keeps them by entity name, so they can be
    /// looked up and updated each frame.
    /// EntityManager is a singleton object.
    /// </summary>
    public class EntityManager
    {
        /// <summary>
        /// The lock object and volatile instance back the double-checked singleton below.
        /// </summary>
        private static object _syncRoot = new Object();
        private static volatile EntityManager _instance;

        /// <summary>
        /// Simple entities and compound entities, both keyed by entity name (not by asset name).
        /// </summary>
        private SortedDictionary<string, SimpleEntity> _simples;
        private SortedDictionary<string, CompoundEntity> _compounds;

        private EntityManager()
        {
            _simples = new SortedDictionary<string, SimpleEntity>();
            _compounds = new SortedDictionary<string, CompoundEntity>();
        }

        /// <summary>
        /// Gets the reference of the EntityManager object. This is the only way to reference the
        /// EntityManager since it is a singleton object.
        /// </summary>
        public static EntityManager getSingleton
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new EntityManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Loads a simple entity from content and registers it under its entity name. The content
        /// manager caches by asset name, so loading the same asset again returns the same entity.
        /// </summary>
        /// <param name="name">The asset name, without extension.</param>
        public SimpleEntity loadSimple(string name)
        {
            SimpleEntity simple = GraphicsCore.getSingleton.Content.Load<SimpleEntity>(name);
            addSimple(simple);
            return simple;
        }

        /// <summary>
        /// Returns null for unknown names.
        /// </summary>
        public SimpleEntity getSimple(string name)
        {
            if (_simples.ContainsKey(name))
            {
                return _simples[name];
            }
            return null;
        }

        /// <summary>
        /// Registers the entity under its name; an entity already held under that name is replaced.
        /// </summary>
        public void addSimple(SimpleEntity simple)
        {
            _simples[simple.Name] = simple;
        }

        /// <summary>
        /// Loads a compound entity from content and registers it under its entity name, the part
        /// before the '/' in its pieces' body tags.
        /// </summary>
        /// <param name="name">The asset name, without extension.</param>
        public CompoundEntity loadCompound(string name)
        {
            CompoundEntity compound = GraphicsCore.getSingleton.Content.Load<CompoundEntity>(name);
            _compounds[compound.Name] = compound;
            return compound;
        }

        /// <summary>
        /// Breaks a piece off its compound entity. The pieces that come loose, the named one last,
        /// are registered as simple entities and returned.
        /// </summary>
        /// <param name="tag">The piece's body tag, "compound/piece".</param>
        public List<SimpleEntity> seperateCompound(string tag)
        {
            int slash = tag.LastIndexOf('/');
            return _compounds[tag.Substring(0, slash)].seperate(tag.Substring(slash + 1));
        }

        /// <summary>
        /// Updates every entity; inactive ones leave themselves as they are.
        /// </summary>
        public void update(float elapsedTime)
        {
            foreach (SimpleEntity simple in _simples.Values)
            {
                simple.update(elapsedTime);
            }
            foreach (CompoundEntity compound in _compounds.Values)
            {
                compound.update(elapsedTime);
            }
        }
    }
}
