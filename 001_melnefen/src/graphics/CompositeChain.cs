/*
 * Runs a list of Composite passes in the order they were added. Before each pass-mode composite
 * after the first renders, its input target is set to the previous composite's output, so each
 * pass feeds the next.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace melnefen.graphics
{
    public class CompositeChain
    {
        private List<Composite> _chain;
        private SortedDictionary<string, Composite> _compositeMap;

        public CompositeChain()
        {
            _chain = new List<Composite>();
            _compositeMap = new SortedDictionary<string, Composite>();
        }

        public void render()
        {
            for (int i = 0; i < _chain.Count; i++ )
            {
                // The first composite has no predecessor, so it keeps the input target it was
                // given; composites in other modes also keep their own input.
                if (_chain[i].RenderMode == Composite.PassType.Pass && i != 0)
                    _chain[i].InputTarget = _chain[i - 1].OutputTarget; 

                _chain[i].render();
            }
        }

        public void addComposite(Composite composite)
        {
            _chain.Add(composite);
        }

        public Composite getComposite(int index)
        {
            return null;
        }

        public void clearComposite()
        {
            _chain.Clear();
        }

        public List<Composite> Chain
        {
            get { return _chain; }
        }

        public SortedDictionary<string, Composite> CompositeMap
        {
            get { return _compositeMap; }
        }
        
    }
}
