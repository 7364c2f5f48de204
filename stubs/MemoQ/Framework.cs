// Stand-in for the host's SDK (module framework): written from what the plug-in calls, not the real SDK.
namespace MemoQ.Addins.Common.Framework
{
    public interface IModuleEnvironment
    {
    }

    public interface IModule
    {
        void Cleanup();
        void Initialize(IModuleEnvironment env);
        bool IsActivated { get; }
    }
}
