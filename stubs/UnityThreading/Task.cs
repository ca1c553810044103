// Stand-in for the UnityThreading library's Task class (outside library), which src/UnityThreading names
// in a delegate; nothing in the game runs a Task, so it holds nothing.
namespace UnityThreading
{
    public class Task { }
}
