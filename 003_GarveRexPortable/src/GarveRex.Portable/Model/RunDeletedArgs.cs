/*
 * Carries a deleted run to handlers; unlike the other argument types it does not derive from
 * EventArgs.
 */
namespace GarveRex.Portable.Model
{
    public class RunDeletedArgs
    {
        public Run DeletedRun { get; set; }
    }
}
