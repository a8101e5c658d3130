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

    }
}
