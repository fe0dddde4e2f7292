/*
 * Kinds of mission, from normal play to limit, pursuit and tutorial variants.
 */
namespace Motoblast
{
    public enum MissionType
    {
        Normal,
        AlwaysWin,
        DestroyAll,
        MinDestroy,
        TimeLimit,
        PointLimit,
        EscapeBoss,
        Pursuit,
        TutorialCrash,
        TutorialBackflip
    }
}
