/*
 * The client's debugging namespace, which SceneStateManager imports; no debugging tool of it is
 * part of this build.
 */
namespace Template.Client.Debugger
{
    static class DebuggerNamespace
    {
    }
}
