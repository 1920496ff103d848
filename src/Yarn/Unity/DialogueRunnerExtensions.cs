/*
 * Lets a runner add a YarnProgram by passing on what GetProgram returns.
 */
namespace Yarn.Unity
{
    public static class DialogueRunnerExtensions
    {
        public static void Add(this DialogueRunner runner, YarnProgram program) => runner.Add(program.GetProgram());
    }
}
