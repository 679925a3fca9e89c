/*
 * An effect that runs over time, with Execute and Exit steps, an execution time and a completion
 * flag.
 */
namespace GALMEZA.Reusable.Scriptable.Powerups
{
    public interface IContiniousEffects
    {
        void Exit();
        void Execute();
        float ExecutionTime { get; }
        bool IsComplete { get; }
    }
}
