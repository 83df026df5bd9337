namespace DRIVE.SaveSystem
{
    /// <summary>
    /// Saves and loads data by key, as plain JSON or in the compressed form.
    /// </summary>
    public interface ISaveLoadService
    {
        void Save<TData>(TData data, string key);

        TData Load<TData>(string key, TData defaultValue = default);

        void SaveCompressed<TData>(TData data, string key);

        TData LoadCompressed<TData>(string key, TData defaultValue = default);
    }
}
