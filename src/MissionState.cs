/*
 * Outcome of a mission: lost, still ongoing, or won.
 */
namespace Motoblast
{
    public enum MissionState
    {
        Lost,
        Ongoing,
        Won
    }
}
