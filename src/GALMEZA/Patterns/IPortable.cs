/*
 * A unit tied to a scene name, with separate Initialize and Dispose steps.
 */
namespace GALMEZA.Patterns
{
   public interface IPortable
    {
        string sceneName { get; }
        void Initialize();
        void Dispose();
    }
}
