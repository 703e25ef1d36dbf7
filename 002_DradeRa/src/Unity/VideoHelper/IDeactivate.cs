/*
 * Interface for video helper parts that can be turned off with one call.
 */
namespace Unity.VideoHelper
{
    public interface IDeactivate
    {
        void Deactivate();
    }
}
