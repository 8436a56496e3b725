/*
 * Enums grading a player attack from FAILED to PERFECT and tracking an enemy attack's stage.
 */
namespace SamuraiBeatdown
{
    public enum PlayerAttackSuccessLevel
    {
        FAILED,
        POOR,
        GOOD,
        PERFECT,
        MAX_SUCCESS_LEVELS
    }

    public enum EnemyAttackStatus : int
    {
        NOT_STARTED = 0,
        APPROACHING = 1,
        ATTACKING = 2,
        FINISHED = 3
    }
}
