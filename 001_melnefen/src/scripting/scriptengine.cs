using System;
using System.Collections.Generic;
using System.Linq;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using Microsoft.CSharp;

namespace melnefen.scripting
{
    /// <summary>
    /// A class for compiling scripts using the C# language.
    /// </summary>
    public class ScriptEngine
    {
        /// <summary>
        /// The actual compiler for C#
        /// </summary>
        private CSharpCodeProvider codeProvider;

        /// <summary>
        /// The parameters for the script to be compiled.
        /// </summary>
        private CompilerParameters codeParameters;

        /// <summary>
        /// The default constructor for this class. 
        /// </summary>
        public ScriptEngine()
        {
            codeProvider = new CSharpCodeProvider();
            codeParameters = new CompilerParameters();
            setupInitialParams();
        }

        /// <summary>
        /// Initializes the codeParameters
        /// </summary>
        protected void setupInitialParams()
        {
            //if debugging, dont optimize.
#if DEBUG
            codeParameters.CompilerOptions = "";
#else
            codeParameters.CompilerOptions = "/optimize";
#endif
            codeParameters.GenerateExecutable = false;
            codeParameters.GenerateInMemory = true;
            codeParameters.IncludeDebugInformation = false;
            codeParameters.TreatWarningsAsErrors = false;
        }

        /// <summary>
        /// Gets the current compiler parameter object.
        /// </summary>
        public CompilerParameters parameters
        { 
            get { return codeParameters; }
            set { codeParameters = value; } //Danger at fast lane: only here for full control. 
        }

        /// <summary>
        /// Gets the string collection of references that the compiler uses. 
        /// </summary>
        public StringCollection references { get { return codeParameters.ReferencedAssemblies; } }

        /// <summary>
        /// Clears the references
        /// </summary>
        public void clearReferences() { codeParameters.ReferencedAssemblies.Clear(); }

        /// <summary>
        /// Adds a reference to the temporary code parameters.
        /// </summary>
        /// <param name="reference"></param>
        public void addReference(String reference) { codeParameters.ReferencedAssemblies.Add(reference); }

        /// <summary>
        /// Removes a reference from the temporary code parameters
        /// </summary>
        /// <param name="reference"></param>
        public void removeReference(String reference) { codeParameters.ReferencedAssemblies.Remove(reference); }

        /// <summary>
        /// Compiles a script using C#
        /// </summary>
        /// <param name="filename">the path of the file to load into a script</param>
        /// <returns></returns>
        public Script loadScript(String filename)
        {
            if (codeParameters == null)
                return null;

            CompilerResults results = codeProvider.CompileAssemblyFromFile(codeParameters,filename);
            return new Script(results);
        }

        /// <summary>
        /// Compiles a script using C# directly from source.
        /// </summary>
        /// <param name="source_code">The formatted source code to compile.</param>
        /// <returns>A script object of the compiled source code.</returns>
        public Script loadSource(String source_code)
        {
            if (codeParameters == null)
                return null;

            CompilerResults results = codeProvider.CompileAssemblyFromSource(codeParameters , source_code);
            return new Script(results);
        }
    }
}
