/*
 * Receives one flag, named for being on screen, whenever visual status changes.
 */
namespace Io.Helpers
{
    public interface IVisualStatusAgent
    {
        void OnVisualStatusChange(bool isOnScreeen);
    }
}
