using System;
using System.Collections.Generic;

namespace sedohr.objects
{
    class HullManager {
        // =============
        // CLASS METHODS
        // =============
        private static volatile HullManager _instance;
        /// <summary>
        /// Lock object for double-checked creation of the singleton.
        /// </summary>
        private static object _syncRoot = new object();

        /// <summary>
        /// Singleton method for the Hull Manager class.
        /// Get reference to HullManager instance.
        /// </summary>
        public static HullManager getSingleton
        {
            get
            {
                // _instance is volatile, so the check outside the lock does not see a partly built
                // instance.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new HullManager();
                        }
                    }
                }
                return _instance;
            }
        }

        // ==============
        // MEMBER FIELDS
        // ==============
        private SortedDictionary<String, Hull> _hullTiles;
        
        // ====================
        // ACCESSORS/MUTATORS
        // ====================
        public SortedDictionary<String, Hull> HullTiles
        {
            get { return _hullTiles; }
        }

        // ===============
        // CLASS CTORS
        // ===============
        public HullManager()
        {
            _hullTiles = new SortedDictionary<String, Hull>();
        }

        // ==============
        // CLASS METHODS
        // ==============
        /// <summary>
        /// Add a Hull object to the Manager's list of hulls to update.
        /// </summary>
        /// <param name="hull"></param>
        public void Add(Hull hull)
        {
            // Hulls are keyed by name. A repeated name is logged and ignored.
            if (_hullTiles.ContainsKey(hull.Name))
            {
                Console.Error.WriteLine("Object " + hull.Name + " already exists.");
                return;
            }
            _hullTiles.Add(hull.Name, hull);
        }

        public Hull getHull(String name)
        {
            if (_hullTiles.ContainsKey(name))
            {
                return _hullTiles[name];
            }
            else
            {
                return null;
            }
        }

        // Update all the Hull objects in the Hull Manager
        public void update(float elapsedTime)
        {
            foreach (Hull hull in _hullTiles.Values)
            {
                // Hulls whose entity is inactive are skipped.
                if (hull.Entity.Active)
                {
                    hull.update(elapsedTime);
                }
            }
        }
    }

}
