// Stands in for the MSScriptControl COM interop (msscript.ocx ScriptControl): evaluates a
// JavaScript expression with the Jint engine and returns its value as a .NET object.
using Jint;

namespace MSScriptControl
{
    public class ScriptControl
    {
        public string Language { get; set; }

        // A syntax or script error throws, as the COM control does.
        public object Eval(string Expression)
        {
            return new Engine().Evaluate(Expression).ToObject();
        }
    }
}
