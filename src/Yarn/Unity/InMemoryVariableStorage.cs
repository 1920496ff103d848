using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Yarn.Unity
{
    /// <summary>
    /// Keeps the Yarn variables by name; an unset variable reads as null. Saved as part of SaveData's
    /// file: a line with the count, then per variable its name and its value in YarnValueExtensions'
    /// form ("2,True").
    /// </summary>
    public class InMemoryVariableStorage : VariableStorageBehaviour
    {
        Dictionary<string, Value> variables = new Dictionary<string, Value>();

        public override Value GetValue(string variableName)
        {
            Value value;
            return variables.TryGetValue(variableName, out value) ? value : Value.NULL;
        }

        public override void SetValue(string variableName, Value value)
        {
            variables[variableName] = new Value(value);
        }

        public void Write(StreamWriter writer)
        {
            writer.WriteLine(variables.Count);
            foreach (KeyValuePair<string, Value> variable in variables)
            {
                writer.WriteLine(variable.Key);
                writer.WriteLine(variable.Value.Write());
            }
        }

        /// <summary>
        /// Saved variables replace the current ones of the same name; others are kept.
        /// </summary>
        public void Read(StreamReader reader)
        {
            int count = int.Parse(reader.ReadLine());
            for (int i = 0; i < count; i++)
            {
                string variableName = reader.ReadLine();
                variables[variableName] = YarnValueExtensions.Read(reader.ReadLine());
            }
        }
    }
}
