/*
 * Interface for video helper parts that can be turned on with one call.
 */
namespace Unity.VideoHelper
{
    public interface IActivate
    {
        void Activate();
    }
}
