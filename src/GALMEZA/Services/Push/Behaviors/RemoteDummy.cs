/*
 * Remote push service whose Dispose and LoadMessage both return at once.
 */
namespace GALMEZA.Services.Push.Behaviors
{
    public sealed class RemoteDummy : IRemotePushService
    {
        public void Dispose()
        {
            return;
        }

        public void LoadMessage()
        {
            return;
        }
    }
}
