/*
 * Exposes user and machine settings with reset, reload and save.
 */
namespace SOLRELIO.Sys.Settings
{
    public interface IAppSettings
    {
        public ISettings Machine { get; }
        public ISettings User { get; }

        void Reset();
        void Reload(); 
        void Save(); 
    }
}
