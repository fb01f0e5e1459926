// TEMPORARY compile scaffold; replaced by the real stand-in.
namespace MSScriptControl
{
    public class ScriptControl { public string Language { get; set; } public object Eval(string e) { throw new System.NotImplementedException(); } }
}
