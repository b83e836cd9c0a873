/*
 * Holds one list row: an assembly's file name and its check state.
 */
namespace PDF3DAnim
{
    class AssemblyData
    {
        public string TargetObj { get; set; }
        public bool Anim { get; set; }
    }
}
