/*
 * Callback signature that hands a single Save instance to its subscriber.
 */
using Io.Helpers.SaveSystem.Data;

namespace Io.Helpers.SaveSystem.CloudSave
{
    public delegate void GetNewSave(Save save);
}
