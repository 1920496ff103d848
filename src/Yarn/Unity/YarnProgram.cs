using UnityEngine;

namespace Yarn.Unity
{
    public class YarnProgram : ScriptableObject
    {
        [SerializeField,HideInInspector]
        public byte[] compiledProgram;

        // We keep around a reference to the base localisation string table
        // that we ship for YarnSpinner. We can use this to auto-generate
        // local variants of every line as a convenience, so that localisers
        // have a headstart when adding a new language
        [SerializeField]
        public TextAsset baseLocalisationStringTable;

        public Program GetProgram()
        {
            // The stored bytes are parsed again on every call, so callers needing the program
            // often should keep the result.
            return Yarn.Program.Parser.ParseFrom(compiledProgram);
        }
    }
}
