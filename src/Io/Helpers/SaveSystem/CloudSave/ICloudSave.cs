/*
 * Contract for a cloud save backend that initialises, checks for a newer save, stores a save with
 * a force flag, and waits before saving.
 */
using Io.Helpers.SaveSystem.Data;

namespace Io.Helpers.SaveSystem.CloudSave
{
    public interface ICloudSave
    {
        void Init();
        void CheckForNewSave();
        void SaveNewSave(Save newSave, bool force);
        void WaitBeforeSaveData();
    }
}
