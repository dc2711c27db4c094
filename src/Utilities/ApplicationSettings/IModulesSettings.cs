namespace Utilities.ApplicationSettings
{
    /// <summary>
    /// Implemented by the caller's Application: the settings of its modules, and Save to keep them.
    /// </summary>
    public interface IModulesSettings
    {
        ModulesSettings ModulesSettings { get; }

        void Save();
    }
}
