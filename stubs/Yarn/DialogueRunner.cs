// Stand-in for Yarn Spinner's Unity runner (Yarn.Unity.DialogueRunner and the bases it talks to; the
// Yarn Spinner library is not available here). The runner plays the nodes of the loaded programs on the
// engine's frames as a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Yarn.Unity
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class YarnCommandAttribute : Attribute
    {
        public string commandString { get; private set; }

        public YarnCommandAttribute(string commandString)
        {
            this.commandString = commandString;
        }
    }

    public abstract class VariableStorageBehaviour : MonoBehaviour
    {
        public abstract Value GetValue(string variableName);
        public abstract void SetValue(string variableName, Value value);
        public virtual void SetValue(string variableName, string stringValue) => SetValue(variableName, new Value(stringValue));
        public virtual void SetValue(string variableName, float floatValue) => SetValue(variableName, new Value(floatValue));
        public virtual void SetValue(string variableName, bool boolValue) => SetValue(variableName, new Value(boolValue));
    }

    public abstract class DialogueUIBehaviour : MonoBehaviour
    {
        public virtual void DialogueStarted()
        {
        }

        // Show the line; call onLineComplete when the player has read it.
        public abstract void RunLine(string text, Action onLineComplete);

        // Offer the options; call onOptionSelected with the chosen index.
        public abstract void RunOptions(string[] options, Action<int> onOptionSelected);

        public virtual void DialogueComplete()
        {
        }
    }

    public class DialogueRunner : MonoBehaviour, IContext
    {
        [Serializable]
        public class StringUnityEvent : UnityEvent<string>
        {
        }

        public VariableStorageBehaviour variableStorage;
        public DialogueUIBehaviour dialogueUI;
        // Invoked with a node's title each time the dialogue leaves that node.
        public StringUnityEvent onNodeComplete = new StringUnityEvent();

        public bool isDialogueRunning { get; private set; }

        readonly Dictionary<string, Node> nodes = new Dictionary<string, Node>();
        readonly Dictionary<string, (int parameterCount, ReturningFunction implementation)> functions =
            new Dictionary<string, (int, ReturningFunction)>();

        public void Add(Program program)
        {
            foreach (string title in program.nodes.Keys)
            {
                if (nodes.ContainsKey(title))
                {
                    throw new InvalidOperationException("A node named " + title + " is already loaded");
                }
            }
            foreach (Node node in program.nodes.Values)
            {
                nodes.Add(node.title, node);
            }
        }

        // parameterCount -1 takes any number of parameters.
        public void RegisterFunction(string name, int parameterCount, ReturningFunction implementation)
        {
            functions[name] = (parameterCount, implementation);
        }

        public void StartDialogue(string startNode)
        {
            if (isDialogueRunning)
            {
                Debug.LogError("Can't start dialogue at " + startNode + ": a dialogue is already running");
                return;
            }
            if (!nodes.ContainsKey(startNode))
            {
                Debug.LogError("Can't start dialogue: no node named " + startNode + " is loaded");
                return;
            }
            isDialogueRunning = true;
            dialogueUI.DialogueStarted();
            StartCoroutine(RunDialogue(startNode));
        }

        IEnumerator RunDialogue(string nodeName)
        {
            while (nodeName != null)
            {
                Node node;
                if (!nodes.TryGetValue(nodeName, out node))
                {
                    Debug.LogError("No node named " + nodeName + " is loaded");
                    break;
                }

                var options = new List<OptionStatement>();
                var optionTexts = new List<string>();
                string jump = null;
                bool stop = false;
                var blocks = new Stack<(List<Statement> statements, int next)>();
                blocks.Push((node.statements, 0));
                while (blocks.Count > 0 && jump == null && !stop)
                {
                    var (statements, next) = blocks.Pop();
                    if (next >= statements.Count)
                    {
                        continue;
                    }
                    blocks.Push((statements, next + 1));
                    switch (statements[next])
                    {
                        case LineStatement line:
                            bool read = false;
                            dialogueUI.RunLine(line.text.Evaluate(this), () => read = true);
                            while (!read)
                            {
                                yield return null;
                            }
                            break;
                        case CommandStatement command:
                            DispatchCommand(command.text.Evaluate(this));
                            break;
                        case SetStatement set:
                            variableStorage.SetValue(set.variable, set.value(this));
                            break;
                        case IfStatement branch:
                            List<Statement> taken = branch.condition(this).AsBool ? branch.then : branch.otherwise;
                            if (taken != null)
                            {
                                blocks.Push((taken, 0));
                            }
                            break;
                        case OptionStatement option:
                            options.Add(option);
                            optionTexts.Add(option.text.Evaluate(this));
                            break;
                        case JumpStatement jumpTo:
                            jump = jumpTo.node;
                            break;
                        case StopStatement:
                            stop = true;
                            break;
                    }
                }

                if (jump == null && !stop && options.Count > 0)
                {
                    int chosen = -1;
                    dialogueUI.RunOptions(optionTexts.ToArray(), index => chosen = index);
                    while (chosen < 0)
                    {
                        yield return null;
                    }
                    if (chosen < options.Count)
                    {
                        jump = options[chosen].node;
                    }
                    else
                    {
                        Debug.LogError("Option " + chosen + " was chosen, but only " + options.Count + " were offered");
                    }
                }
                onNodeComplete.Invoke(node.title);
                nodeName = jump;
            }
            isDialogueRunning = false;
            dialogueUI.DialogueComplete();
        }

        // Runs "<<name target args…>>" on the target GameObject's [YarnCommand("name")] method.
        void DispatchCommand(string text)
        {
            string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            GameObject target = words.Length >= 2 ? GameObject.Find(words[1]) : null;
            if (target == null)
            {
                Debug.LogError("No object or method for the command <<" + text + ">>");
                return;
            }

            var found = new List<(MonoBehaviour component, MethodInfo method)>();
            foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    foreach (YarnCommandAttribute attribute in method.GetCustomAttributes<YarnCommandAttribute>(true))
                    {
                        if (attribute.commandString == words[0])
                        {
                            found.Add((component, method));
                        }
                    }
                }
            }
            if (found.Count != 1)
            {
                Debug.LogError(found.Count == 0
                    ? "No method on " + words[1] + " is marked [YarnCommand(\"" + words[0] + "\")] for <<" + text + ">>"
                    : found.Count + " methods on " + words[1] + " are marked [YarnCommand(\"" + words[0] + "\")]; <<" + text + ">> needs exactly one");
                return;
            }

            var (owner, command) = found[0];
            string[] arguments = new string[words.Length - 2];
            Array.Copy(words, 2, arguments, 0, arguments.Length);
            ParameterInfo[] parameters = command.GetParameters();
            object[] call;
            if (parameters.Length == 1 && parameters[0].ParameterType == typeof(string[]))
            {
                call = new object[] { arguments };
            }
            else if (parameters.Length == arguments.Length && Array.TrueForAll(parameters, p => p.ParameterType == typeof(string)))
            {
                call = arguments;
            }
            else
            {
                Debug.LogError(owner.GetType().Name + "." + command.Name + " takes " + parameters.Length
                    + " parameters, but <<" + text + ">> gives " + arguments.Length + " strings");
                return;
            }

            try
            {
                // The return value is dropped, so a command method that returns an IEnumerator is
                // never run as a coroutine and the dialogue goes straight on. Yarn Spinner instead
                // starts such a command as a coroutine and waits for it to finish.
                command.Invoke(owner, call);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        Value IContext.GetVariable(string name)
        {
            return variableStorage.GetValue(name);
        }

        Value IContext.CallFunction(string name, Value[] parameters)
        {
            (int parameterCount, ReturningFunction implementation) function;
            if (!functions.TryGetValue(name, out function))
            {
                Debug.LogError("No function named " + name + " is registered");
                return Value.NULL;
            }
            if (function.parameterCount >= 0 && function.parameterCount != parameters.Length)
            {
                Debug.LogError(name + " takes " + function.parameterCount + " parameters, but was given " + parameters.Length);
                return Value.NULL;
            }
            return new Value(function.implementation(parameters));
        }
    }
}
