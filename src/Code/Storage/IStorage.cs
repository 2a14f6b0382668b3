namespace Code.Storage
{
    /// <summary>
    /// A key-value store for saved values of any supported type.
    /// </summary>
    internal interface IStorage
    {
        void DeleteStorage();
        bool IsSuchKey(string key);
        void Load<T>(string key, out T data);
        void RemoveKey(string key);
        void Save<T>(string key, T data);
    }

    /// <summary>
    /// Saves and loads values of one type.
    /// </summary>
    internal interface IStorageHelper<T>
    {
        void Load(string key, out T data);
        void Save(string key, T data);
    }
}
