using System;

namespace melnefen.graphics.particles
{
    /// <summary>
    /// An object which may be disposed.
    /// </summary>
    public interface IIsDisposable : IDisposable
    {
        /// <summary>
        /// Gets a value indiciating whether the object is disposed.
        /// </summary>
        bool IsDisposed
        {
            get;
        }
    }
}
