// Stands in for FFImageLoading's ITransformation: a transformation applied to a loaded image, named by its key.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}
