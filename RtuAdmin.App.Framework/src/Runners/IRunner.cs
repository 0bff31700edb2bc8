/*
 * Generic runner that is started with a listener receiving RunStatus values and stopped by a
 * separate call.
 */
namespace RtuAdmin.App.Framework.Runners
{
    public interface IRunner<T>
    {
        void Start(IListener<RunStatus> listener);
        void Stop();
    }
}
