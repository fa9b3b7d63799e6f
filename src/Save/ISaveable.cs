namespace Project.Save
{
    /// <summary>
    /// Interface for any system that should participate in campaign persistence.
    /// </summary>
    public interface ISaveable
    {
        string SaveID { get; }
        /// <summary>
        /// Populate writes this system's state into the shared SaveData, and Restore reads it back.
        /// </summary>
        void PopulateSaveData(SaveData saveData);
        void RestoreFromSaveData(SaveData saveData);
    }
}
