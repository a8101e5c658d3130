using System.CodeDom.Compiler;

namespace melnefen.scripting
{
    /// <summary>
    /// A script compiled by the ScriptEngine.
    /// </summary>
    public class Script
    {
        private CompilerResults _results;

        public Script(CompilerResults results)
        {
            _results = results;
        }

        /// <summary>
        /// The compiler's results: errors, and the compiled assembly when there are none.
        /// </summary>
        public CompilerResults Results
        {
            get { return _results; }
        }
    }
}
